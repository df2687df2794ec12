/*
 * A lift stop on one floor. QueuePerson adds the walker to a set (so repeats keep one entry),
 * sends person-queued to the lift's tree and returns whether to walk in now. GoesTo here accepts
 * every floor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using BehaviorDesigner.Runtime;

namespace EvbeRo.Game
{
	public class LiftStop : MonoBehaviour
	{
		public LiftController lift;
		public RoomBase hall;
		public Waypoint queuePoint;
		public GameObject door;
		public Floor floor;
		public bool sendThemIn = false;

		void Awake()
		{
			if (!floor) floor = GetComponentInParent<Floor>();
		}

		public HashSet<PersonWalker> queue = new HashSet<PersonWalker>();

		//对这个电梯的请求
		public virtual bool QueuePerson(GameObject person)
		{
			queue.Add(person.GetComponent<PersonWalker>());
			lift.GetComponent<BehaviorTree>().SendEvent("person-queued");
			return sendThemIn;
		}

		//判断这个电梯是否适合到达目的楼层
		public virtual bool GoesTo(Floor floor)
		{
			return true;
		}
	}
}
