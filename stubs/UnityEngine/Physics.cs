// Stand-ins for Unity's colliders (Unity is a host program and is not rebuilt): plain shapes; there is
// no physics simulation, and a click is the host or a test calling OnMouseDown as Unity would.
namespace UnityEngine
{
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
