/*
 * Forwards ShowTarget to the nearest ObjectiveWow on this object or its parents.
 */
using DG.Tweening;
using UnityEngine;

namespace EvbeRo.UI.Stage
{
	public class ObjectiveWowValkyrie : MonoBehaviour
	{
	    public void ShowTarget() {
	        GetComponentInParent<ObjectiveWow>().ShowTarget();
	    }
	}
}
