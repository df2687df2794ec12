/*
 * Serves one SERVABLE guest from the queue at a time. occupant marks the guest in service and
 * blocks new starts until autoRelease or Release clears it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace EvbeRo.Game {
	public class ScratchStation : TimedInteractable {
		public GuestQueue queue;
		public UnityEvent onSuccessfulStart;
		public UnityEvent onScratched;

		[Tooltip("If set to false, once station is used it won't be available until manual Release(Guest) is called")]
		public bool autoRelease;

		public Guest currentGuest;

		[Tooltip("If this set is not empty, only guests with listed orders are served")]
		public List<OrderAsset> orderFilter;

		private GameObject occupant;

		public void Start() {
			if (!queue) {
				queue = GetComponent<GuestQueue>();
			}
		}

		public override bool OnStart(Servant servant) {
			if (!base.OnStart(servant)) {
				return false;
			}

			if (orderFilter.Count > 0) {
				// With a filter, only the first servable guest is checked; if its order asset is
				// not listed, the start is refused rather than looking further.
				var guest = queue.FindFirst(g => g.order != null && g.order.state == Order.State.SERVABLE);
				if (guest == null || !orderFilter.Contains(guest.order.asset)) {
					return false;
				}
				currentGuest = guest;
			} else {
				currentGuest = queue.FindFirst(g => g.order != null && g.order.state == Order.State.SERVABLE);
			}

			// currentGuest is already assigned even when an occupant makes the start fail.
			if (!currentGuest || occupant) {
				return false;
			}

			occupant = currentGuest.gameObject;

			onSuccessfulStart.Invoke();

			return true;
		}

		public override void OnEnd(Servant servant, BehaviorDesigner.Runtime.Tasks.TaskStatus status) {
			base.OnEnd(servant, status);

			if (status == BehaviorDesigner.Runtime.Tasks.TaskStatus.Success && occupant != null) {
				// Tells the occupant's routine it was scratched, then raises onScratched.
				occupant.GetComponent<Guest>().RoutineBehavior.SendEvent("scratched");
				onScratched.Invoke();

				if (autoRelease) {
					occupant = null;
				}
			}
		}

		public void Release(GameObject occupant) {
			// Clears the occupant only if it matches, but always releases the object from the
			// queue.
			if (this.occupant == occupant) {
				this.occupant = null;
			}

			queue.Release(occupant);
		}
	}
}
