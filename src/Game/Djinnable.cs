/*
 * Marks an object as a djinn target, holding its onDjinn event and the fx that DjinnController
 * attaches.
 */
using UnityEngine;
using UnityEngine.Events;

namespace EvbeRo.Game
{
	public class Djinnable : MonoBehaviour
	{
		public UnityEvent onDjinn;
		[HideInInspector]
		public GameObject fx;

		public void Awake()
		{
			MonobehSingleton<DjinnController>.Instance.GetComponent<ObjectPool>().InstantiateSample(1);
		}
	}
}
