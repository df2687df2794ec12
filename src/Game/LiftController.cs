/*
 * Controls one lift cabin served by several LiftStops. Start publishes the lift as the global
 * "Lift" variable and gives its BehaviorTree the current stop. Passengers are added through a
 * helper on the inner collider and removed by this object's own trigger exit, and each change is
 * sent to the tree as an event. UpdateDirection picks the next stop and travel direction for the
 * tree to act on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using Random = UnityEngine.Random;
using DG.Tweening;

namespace EvbeRo.Game
{
	public class LiftController : MonoBehaviour
	{

		/// <summary>
		/// Array positions double as floor numbers for currentFloor and for the distance math in
		/// UpdateDirection.
		/// </summary>
		public LiftStop[] floors;
		public float moveTime = 0.5f;
		public Collider innerCollider;

		public LinkedList<PersonWalker> passengers = new LinkedList<PersonWalker>();

		public int currentFloor;
		// +1 for going up, -1 for down, 0 for stopped
		public int direction;

		private BehaviorTree behaviorTree;

		void Start()
		{
			GlobalVariables.Instance.SetVariableValue("Lift", gameObject);
			behaviorTree = GetComponent<BehaviorTree>();
			behaviorTree.SetVariableValue("currentStop", floors[currentFloor].transform);

			innerCollider.gameObject.AddComponent<InnerCollider>().lift = this;
		}

		void OnTriggerExit (Collider other)
		{
			PersonWalker pw = other.GetComponent<PersonWalker>();
			if (pw == null) return;
			RemovePerson(pw);
		}

		class InnerCollider : MonoBehaviour
		{
			public LiftController lift;

			void OnTriggerEnter (Collider other)
			{
				PersonWalker pw = other.GetComponent<PersonWalker>();
				if (pw == null) return;
				lift.AddPerson(pw);
			}
		}

		public void AddPerson(PersonWalker person)
		{
			// Duplicates are ignored, so repeated trigger enters send a single person-entered
			// event.
			if (!passengers.Contains(person)) {
				passengers.AddLast(person);
				behaviorTree.SendEvent<PersonWalker>("person-entered", person);
			}
		}

		public void RemovePerson(PersonWalker person)
		{
			passengers.Remove(person);
			behaviorTree.SendEvent<PersonWalker>("person-exited", person);
		}

		public void UpdateDirection()
		{
			// A stop is a candidate when someone is queued there or a passenger targets its floor.
			// Its cost is the stop distance plus 100 when it lies behind the current direction,
			// e.g. at stop 2 going up, stops 1 and 5 cost 101 and 3, so 5 wins.
			int minDist = 1000;
			LiftStop closest = null;
			int closestIdx = 0;

			for (int i=0; i<floors.Length; i++)
			{
				LiftStop stop = floors[i];
				if (stop.queue.Count > 0 || passengers.Any(person => person.targetFloor == stop.floor))
				{
					int dist = Mathf.Abs(i - currentFloor);
					// Heavily penalize if this stop is not in the same direction we're already going
					if ((i - currentFloor) * direction < 0) dist += 100;

					if (dist < minDist)
					{
						minDist = dist;
						closest = stop;
						closestIdx = i;
					}
				}
			}
			
			if (closest)
			{
				behaviorTree.SetVariableValue("nextStop", closest.transform);
				// Mathf.Sign returns 1 for zero, so a request at the current stop sets direction
				// to +1.
				direction = (int) Mathf.Sign(closestIdx - currentFloor);
			}
			else
			{
				behaviorTree.SetVariableValue("nextStop", null);
				direction = 0;
			}
		}
	}
}
