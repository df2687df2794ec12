/*
 * A stage widget that stays visible only while the no-banished objective is active.
 */
using EvbeRo.State;
using UnityEngine;

namespace EvbeRo.UI.Stage
{
	public class NoBanishedObjWidget : ObjWidget
	{
		private void Awake()
		{
			gameObject.SetActive(ObjectivesController.NoBanished.IsActive);
		}
	}
}
