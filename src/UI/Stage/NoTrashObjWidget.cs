/*
 * A stage widget that stays visible only while the no-trash objective is active.
 */
using EvbeRo.State;
using UnityEngine;

namespace EvbeRo.UI.Stage
{
	public class NoTrashObjWidget : ObjWidget
	{
		private void Awake()
		{
			gameObject.SetActive(ObjectivesController.NoTrash.IsActive);
		}
	}
}
