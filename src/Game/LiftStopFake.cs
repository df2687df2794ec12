/*
 * A lift stop with no cabin. A walker who enters the inner trigger bound for another floor is
 * parented here and handed to the stop on the target floor, which hides the sprite, disables the
 * NavMeshAgent, waits, then places the walker at the same local offset on its own floor. Awake
 * links this floor to the floor of each stop in shaft. The door object is active only while no one
 * is queued to enter or waiting to leave, and lift-arrived is sent to the walker's tree once it
 * reappears.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace EvbeRo.Game
{
	public class LiftStopFake : LiftStop
	{
		/// <summary>
		/// Sprite local z used while the walker travels between stops; the original value is put
		/// back on arrival.
		/// </summary>
		public static float HiddenZ = 10f;

		public LiftStopFake[] shaft;
		public Collider innerCollider;
		public Collider outerCollider;

		public float doorTimer = 1f;
		public HashSet<PersonWalker> outQueue = new HashSet<PersonWalker>();

		private float t;

		void Awake()
		{
			if (!floor) floor = GetComponentInParent<Floor>();

			InnerCollider inner = innerCollider.GetComponent<InnerCollider>();
			if (!inner) { inner = innerCollider.gameObject.AddComponent<InnerCollider>(); }
			inner.listener = this;

			OuterCollider outer = outerCollider.GetComponent<OuterCollider>();
			if (!outer) { outer = outerCollider.gameObject.AddComponent<OuterCollider>(); }
			outer.listener = this;

			door.GetComponent<NavMeshObstacle>().carving = false;

			foreach (LiftStopFake s in shaft)
			{
				// A shaft stop whose floor field is still empty is resolved from its hierarchy,
				// since its own Awake may not have run yet.
				floor.AddLiftLink(this, s.floor ? s.floor : s.transform.GetComponentInParent<Floor>());
			}
		}

		// True since people always go inside
		public override bool QueuePerson(GameObject person)
		{
			PersonWalker pw = person.GetComponent<PersonWalker>();
			queue.Add(pw);
			// The door closes as soon as anyone is queued.
			door.SetActive(queue.Count == 0 && outQueue.Count == 0);
			return true;
		}

		public override bool GoesTo(Floor floor)
		{
			for (int i = 0; i < shaft.Length; i++)
			{
				if (shaft[i].floor == floor)
				{
					return true;
				}
			}
			return false;
		}

		class InnerCollider : MonoBehaviour
		{
			public LiftStopFake listener;

			void OnTriggerEnter (Collider other)
			{
				PersonWalker pw = other.GetComponent<PersonWalker>();
				if (pw)
				{
					listener.OnPersonEnter(pw);
				}
			}
		}

		class OuterCollider : MonoBehaviour
		{
			public LiftStopFake listener;

			void OnTriggerExit (Collider other)
			{
				PersonWalker pw = other.GetComponent<PersonWalker>();
				if (pw)
				{
					listener.OnPersonExit(pw);
				}
			}
		}

		public void OnPersonEnter(PersonWalker pw)
		{
			// Walkers already on their target floor pass through the inner trigger without
			// travelling.
			if (pw.targetFloor != floor)
			{
				queue.Remove(pw);
				door.SetActive(queue.Count == 0 && outQueue.Count == 0);

				pw.transform.parent = transform;
				LiftStopFake targetLift = null;
				for (int i = 0; i < shaft.Length; i++) {
					if (shaft[i].floor == pw.targetFloor) {
						targetLift = shaft[i];
					}
				}
				// When no shaft stop lies on the target floor, the first LiftStopFake found under
				// that floor is used.
				if (targetLift == null) {
					targetLift = pw.targetFloor.transform.GetComponentInChildren<LiftStopFake>();
				}

				// Travel time is 0.3 s per floor of index difference, e.g. index 1 to 4 gives 0.9
				// s, added to the fixed 0.3 s wait in the coroutine.
				targetLift.SpawnCharacter(pw, Mathf.Abs(targetLift.floor.index - floor.index) * 0.3f);
			}
		}

		public void OnPersonExit(PersonWalker pw)
		{
			outQueue.Remove(pw);
			door.SetActive(queue.Count == 0 && outQueue.Count == 0);
		}

		public void SpawnCharacter(PersonWalker pw, float travelTime)
		{
			StartCoroutine(SpawnerCoroutine(pw, travelTime));
		}

		IEnumerator SpawnerCoroutine(PersonWalker pw, float travelTime)
		{
			yield return new WaitForSeconds(0.3f);

			// The offset is captured while the walker is still parented to the departure stop, so
			// reapplying it under this stop puts it at the matching spot here.
			Vector3 localPosition = pw.transform.localPosition;
			Vector3 spritePos = pw.characterAnimator.transform.localPosition;
			pw.characterAnimator.transform.localPosition = new Vector3(spritePos.x, spritePos.y, HiddenZ);
			pw.GetComponent<NavMeshAgent>().enabled = false;

			yield return new WaitForSeconds(travelTime);

			pw.transform.parent = transform;
			pw.transform.localPosition = localPosition;
			// Unparenting keeps the world position, so the walker stays at that spot.
			pw.transform.parent = null;
			pw.ChangeFloor(floor);

			pw.characterAnimator.transform.localPosition = spritePos;
			// One frame passes before the walker is queued to leave and its tree is told the lift
			// arrived.
			yield return null;

			outQueue.Add(pw);
			door.SetActive(queue.Count == 0 && outQueue.Count == 0);
			pw.behaviorTree.SendEvent("lift-arrived");
		}
	}
}
