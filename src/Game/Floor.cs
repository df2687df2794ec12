/*
 * Floor components describe one storey: a NavMesh area name, an index for ordering and a list of
 * lift links to other floors. Static helpers find the floor of a Transform or point, first by
 * vertical distance and then, among floors sharing that index, by distance to each floor's NavMesh
 * edge. GetRouteTo runs a breadth-first search over the lift links and leaves back-pointers in
 * traceCache and depthCache on each floor it reaches. GetClosestLiftTo picks the lift for one hop
 * of such a route.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
using DG.Tweening;
using UnityEngine.AI;

namespace EvbeRo.Game
{
	public class Floor : MonoBehaviour
	{
		public string navigationArea;
		public int index = 0;

		/// <summary>
		/// GetDistance uses this as the cost per floor of index difference, e.g. indices 1 and 4
		/// give 3000 whatever the positions.
		/// </summary>
		static float FLOOR_DISTANCE = 1000f;
		struct LiftLink
		{
			public LiftStop lift;
			public Floor to;
		}

		private LinkedList<LiftLink> linkedFloors = new LinkedList<LiftLink>();

		/// <summary>
		/// Back-pointer and search depth written by GetRouteTo on each reached floor; they only
		/// hold meaning right after that search.
		/// </summary>
		private Floor traceCache = null;
		private int depthCache = 0;

		public static Floor GetFloorFor(Transform tr) {
			PersonWalker pw = tr.GetComponent<PersonWalker>();
			Floor ret;

			// A walker's own floor value takes priority over its place in the hierarchy, and
			// position is the last resort.
			if (pw && pw.floor.Value != null) {
				ret = pw.floor.Value.GetComponent<Floor>();
			} else {
				ret = tr.GetComponentInParent<Floor>();
			}

			if (!ret) {
				ret = GetFloorFor(tr.position);
			}

			return ret;
		}

		public static Floor GetFloorFor(Vector3 position)
		{
			Floor[] floors = GameObject.FindObjectsOfType<Floor>();
			
			float bestDist = float.MaxValue;
			// With no Floor in the scene, reading floors[0] throws.
			Floor best = floors[0];
			foreach (Floor floor in floors)
			{
				float dy = Mathf.Abs(floor.transform.position.y - position.y);
				// Using <= lets a later floor at equal height win a tie.
				if (dy <= bestDist)
				{
					bestDist = dy;
					best = floor;
				}
			}

			int n = 0;
			for (int i=0; i<floors.Length; i++)
			{
				if (floors[i].index == best.index)
				{
					n++;
				}
			}

			// Several floors share the winning index, so the choice among them is redone by the
			// nearest NavMesh edge in each floor's area; floors where no edge is found leave best
			// unchanged.
			if (n > 1)
			{
				Floor[] candidates = new Floor[n];
				int j = 0;
				for (int i=0; i<floors.Length; i++)
				{
					if (floors[i].index == best.index)
					{
						candidates[j++] = floors[i];
					}
				}

				
				bestDist = float.MaxValue;
				for (int i=0; i<candidates.Length; i++)
				{
					Floor floor = candidates[i];
					if (NavMesh.FindClosestEdge(position, out NavMeshHit hit, 1 << NavMesh.GetAreaFromName(floor.navigationArea))) {
						if (bestDist >= hit.distance) {
							bestDist = hit.distance;
							best = floor;
						}
					}
				}
			}

			
			return best;
		}

		public static float GetDistance(Transform tr1, Transform tr2)
		{
			Floor f1 = GetFloorFor(tr1);
			Floor f2 = GetFloorFor(tr2);

			if (f1.index == f2.index)
			{
				return (tr2.position - tr1.position).magnitude;
			}
			else
			{
				return Mathf.Abs((f1.index - f2.index) * FLOOR_DISTANCE);
			}
		}

		public void GroundObject(GameObject go)
		{
			NavMeshHit hit;
			NavMesh.SamplePosition(go.transform.position, out hit, 10f, 1 << NavMesh.GetAreaFromName(navigationArea));

			if (hit.hit)
			{
				go.transform.position = hit.position;
				// 防止物体出现旋转偏差
				go.transform.localRotation = Quaternion.identity;
			}
		}

		public void AddLiftLink(LiftStop lift, Floor to)
		{
			if (to == this) return;

			LiftLink link = new LiftLink {lift = lift, to = to};
			linkedFloors.AddLast(link);
		}

		/// <summary>
		/// Breadth-first search over lift links. The route excludes this floor and ends with
		/// targetFloor, and is empty when targetFloor is this floor; it returns null when the
		/// target is unreachable.
		/// </summary>
		public Floor[] GetRouteTo(Floor targetFloor)
		{
			HashSet<Floor> visited = new HashSet<Floor> {this};
			HashSet<Floor> frontier = new HashSet<Floor> {this};
			// This floor's depthCache is reset to 0, so it never matches depthId, which starts at
			// 1, in the shortcut check below.
			int depthId = depthCache = 0;

			// Each pass expands one level of lift links, and depthId counts the hops taken so far.
			while (!visited.Contains(targetFloor) && frontier.Count > 0)
			{
				depthId++;
				HashSet<Floor> lastFrontier = frontier;
				frontier = new HashSet<Floor>();
				foreach (Floor floor in lastFrontier)
				{
					foreach (LiftLink link in floor.linkedFloors)
					{
						if (visited.Contains(link.to))
						{
							// If this connection is in the current frontier and points to a closer floor, update the cache
							if (link.to.depthCache == depthId)
							{
								// Among parents at the same depth, the one with the closer index
								// wins, e.g. floor 5 first reached from floor 1 (gap 4) switches
								// to floor 4 (gap 1).
								int dl = Mathf.Abs(link.to.index - link.to.traceCache.index);
								if (Mathf.Abs(link.to.index - floor.index) < dl)
								{
									link.to.traceCache = floor;
								}
							}
						}
						else {
							link.to.traceCache = floor;
							link.to.depthCache = depthId;
							frontier.Add(link.to);
							visited.Add(link.to);
						}
					}
				}
			}

			if (!visited.Contains(targetFloor))
			{
				return null;
			}
			else
			{
				// With depthId hops, the route has depthId entries filled backwards from
				// targetFloor through traceCache; e.g. A→B→C gives depthId 2 and route [B, C], and
				// a target equal to this floor gives an empty array.
				Floor[] route = new Floor[depthId];
				if (depthId > 0)
				{
					route[depthId - 1] = targetFloor;
				}

				for (int i = depthId - 2; i >= 0; i--)
				{
					route[i] = route[i+1].traceCache;
				}

				return route;
			}
		}

		public LiftStop GetClosestLiftTo(Floor floor, Vector3 position)
		{
			float bestDist = float.MaxValue;
			LiftStop best = null;
			foreach (LiftLink l in linkedFloors)
			{
				if (l.to == floor)
				{
					float dist = Vector3.Magnitude(l.lift.transform.position - position);
					// Using <= means the last of equally near lifts wins, and null is returned
					// when no link goes to floor.
					if (dist <= bestDist)
					{
						bestDist = dist;
						best = l.lift;
					}
				}
			}
			return best;
		}
	}
	
}
