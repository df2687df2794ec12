// Stand-ins for Unity's colliders (Unity is a host program and is not rebuilt): plain shapes; there is
// no physics simulation, and a click is the host or a test calling OnMouseDown as Unity would. Triggers:
// each frame, before Update, the world boxes of the active box colliders on different objects are compared,
// and a pair that starts or stops overlapping sends OnTriggerEnter/OnTriggerExit(other) to the scripts of
// both objects (no rigidbody is needed here); a pair whose collider is deactivated or destroyed is dropped
// without a message, as in Unity, so a reactivated collider enters again.
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Triggers
    {
        static readonly HashSet<(BoxCollider, BoxCollider)> _touching = new HashSet<(BoxCollider, BoxCollider)>();

        internal static void Step()
        {
            var all = Object.FindObjectsOfType<BoxCollider>();
            _touching.RemoveWhere(p => !Active(p.Item1) || !Active(p.Item2));
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    var (a, b) = (all[i], all[j]);
                    if (a.gameObject == b.gameObject) continue;
                    bool now = Overlap(a.bounds, b.bounds);
                    if (now == (_touching.Contains((a, b)) || _touching.Contains((b, a)))) continue;
                    if (now) _touching.Add((a, b));
                    else _touching.RemoveWhere(p => p == (a, b) || p == (b, a));
                    var message = now ? "OnTriggerEnter" : "OnTriggerExit";
                    foreach (var s in a.GetComponents<MonoBehaviour>()) s.Send(message, b);
                    foreach (var s in b.GetComponents<MonoBehaviour>()) s.Send(message, a);
                }
        }

        static bool Active(BoxCollider c) => c && c.gameObject.activeInHierarchy;

        static bool Overlap(Bounds a, Bounds b) =>
            a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y && a.min.z <= b.max.z && b.min.z <= a.max.z;
    }

    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>The world-space box around the collider's eight corners.</summary>
        public Bounds bounds
        {
            get
            {
                var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
                return b;
            }
        }
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D { }
}
