/*
 * Hands out seats to occupants. It picks a random free seat, falls back to the room object when
 * all seats are taken, and otherwise queues the character until ReleaseSeat frees one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;

namespace EvbeRo.Game {
	public class SeatPool : MonoBehaviour {
		public GameObject[] seats;

		[Tooltip("When all seats are taken random position in room is given out")]
		public RoomBase room;

		protected Dictionary<GameObject, GameObject> takenSeats = new Dictionary<GameObject, GameObject>();
		protected Queue<Character> queue = new Queue<Character>();
		protected LinkedList<GameObject> freeSeats;

		public void Start() {
			// TakeSeat and ReleaseSeat need freeSeats, which exists only after Start.
			freeSeats = new LinkedList<GameObject>(seats);
		}

		public GameObject TakeSeat(GameObject occupant) {
			GameObject seat;
			// An occupant that already has a seat gets the same seat back.
			if (takenSeats.TryGetValue(occupant, out seat)) {
				return seat;
			}

			if (freeSeats.Count > 0) {
				var result = TakeRandomSeat();
				takenSeats[occupant] = result;
				return result;
			}

			if (room) {
				// The room fallback is not recorded, so ReleaseSeat does nothing for it.
				return room.gameObject;
			}
				
			queue.Enqueue(occupant.GetComponent<Character>());
			return null;
		}

		protected GameObject TakeRandomSeat() {
			var node = freeSeats.First;
			// The int Random.Range excludes its maximum, so with three free seats the walk is 0 to
			// 2 steps; 2 steps reaches the third node.
			for (var i = Random.Range(0, freeSeats.Count); i > 0; i--) {
				node = node.Next;
			}

			freeSeats.Remove(node);
			return node.Value;
		}

		public void ReleaseSeat(GameObject occupant) {
			if (takenSeats.ContainsKey(occupant)) {
				// A freed seat goes to the back of the list. The longest-waiting character then
				// tries to take a seat and gets "seat-ready", or goes back to the end of the
				// queue.
				freeSeats.AddLast(takenSeats[occupant]);
				takenSeats.Remove(occupant);
				if (queue.Count > 0) {
					var guest = queue.Dequeue();
					if (TakeSeat(guest.gameObject)) {
						guest.RoutineBehavior.SendEvent("seat-ready");
					} else {
						queue.Enqueue(guest);
					}
				}
			}
		}
	}
}
