/*
 * Tagged points on a floor. Get picks one at random among the Waypoints whose tag field matches,
 * or returns null if none match, and a missing floor is resolved from the transform at Start.
 */
using System;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace EvbeRo.Game
{
	public class Waypoint : MonoBehaviour
	{
		public Floor floor;

		public string tag;

		void Start () {
			if (floor == null)
			{
				floor = Floor.GetFloorFor(transform);
			}
		}

		public static Waypoint Get(string tag)
		{
			Waypoint[] wps = GameObject.FindObjectsOfType<Waypoint>()
									   .Where(wp => wp.tag == tag).ToArray();
			if (wps.Length == 0) return null;
			return wps[Random.Range(0, wps.Length)];
		}
	}
}
