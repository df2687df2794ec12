// Stand-in for Unity's UnityEngine.AI (Unity is a host program and is not rebuilt). No navigation mesh
// is baked here: the whole world is walkable in every area and has no edge, so a sampled point is the
// point itself and a path is the straight line to the destination, found at once. Areas are numbered
// by name on first use after Unity's three built-in ones. The game moves its walkers itself along the
// agent's path (updatePosition is off), so the agent does not walk on its own.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public enum ObstacleAvoidanceType { NoObstacleAvoidance, HighQualityObstacleAvoidance }

    public struct NavMeshHit
    {
        public Vector3 position;
        public float distance;
        public bool hit;
    }

    public class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
        public NavMeshPathStatus status { get; internal set; }
    }

    public static class NavMesh
    {
        static readonly List<string> _areas = new List<string> { "Walkable", "Not Walkable", "Jump" };

        public static int GetAreaFromName(string areaName)
        {
            if (!_areas.Contains(areaName)) _areas.Add(areaName);
            return _areas.IndexOf(areaName);
        }

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, hit = true };
            return true;
        }

        public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask)
        {
            hit = default;
            return false;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        Vector3 _position;

        public float speed = 3.5f;
        public int areaMask = -1;
        public bool updatePosition = true;
        public bool updateRotation = true;
        public ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;

        public NavMeshPath path { get; private set; } = new NavMeshPath();

        public bool pathPending => false;

        internal override void OnActivated() => _position = transform.position;

        public bool Warp(Vector3 newPosition)
        {
            _position = newPosition;
            path = new NavMeshPath();
            if (updatePosition) transform.position = newPosition;
            return true;
        }

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            path = new NavMeshPath { corners = new[] { _position, target } };
            return true;
        }
    }

    public class NavMeshObstacle : Behaviour
    {
        public bool carving;
    }
}
