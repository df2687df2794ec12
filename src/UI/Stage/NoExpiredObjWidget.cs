/*
 * A stage widget that stays visible only while the no-expired objective is active.
 */
using EvbeRo.State;
using UnityEngine;

namespace EvbeRo.UI.Stage
{
	public class NoExpiredObjWidget : ObjWidget
	{
		private void Awake()
		{
			gameObject.SetActive(ObjectivesController.NoExpired.IsActive);
		}
	}
}
