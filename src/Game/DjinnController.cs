/*
 * Plays a one-off effect over Djinnable targets. DjinnIt takes a pooled fx object from this
 * object's ObjectPool, places it over the target and fires the target's onDjinn event. The first
 * target of a batch starts a coroutine that hides every fx in the batch after fxTime real seconds.
 * CanPlay is true only while the booster is hidden and no batch is pending.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace EvbeRo.Game
{
	public class DjinnController : MonobehSingleton<DjinnController>
	{
		public GameObject booster;
		public float fxTime;
		protected float t = 0;
		protected HashSet<Djinnable> affected = new HashSet<Djinnable>();

		public void Play()
		{
			booster.SetActive(true);
		}

		// launches effect and invokes onDjinn
		public void DjinnIt(Djinnable djinnable)
		{
			// A target already in the pending batch gets its event again but no second fx.
			if (affected.Contains(djinnable))
			{
				djinnable.onDjinn.Invoke();
				return;
			}
			var fx = GetComponent<ObjectPool>().Get();
			var interact = djinnable.GetComponent<Interactable>();
			var pos = (
				interact && interact.markerTransform
				? interact.markerTransform.position
				: djinnable.transform.position
			);
			// Keeps the x and y of the marker, or of the target, and sits 0.1 in front of the
			// booster on z.
			fx.transform.position = new Vector3(pos.x, pos.y, booster.transform.position.z - 0.1f);
			fx.SetActive(true);
			djinnable.fx = fx;
			affected.Add(djinnable);
			djinnable.onDjinn.Invoke();
			t = fxTime;
			// Only the first target of a batch starts the timer, and the batch is cleared when
			// that timer ends.
			if (affected.Count == 1)
			{
				StartCoroutine(WaitForLocalFxEnd());
			}
		}

		public bool CanPlay => !booster.activeSelf && affected.Count == 0;

		private IEnumerator WaitForLocalFxEnd()
		{
			yield return new WaitForSecondsRealtime(fxTime);
			foreach(var target in affected)
			{
				target.fx.SetActive(false);
			}
			affected.Clear();
		}

	}
}
