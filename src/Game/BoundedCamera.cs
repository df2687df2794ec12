using UnityEngine;

namespace EvbeRo.Game
{
    /// <summary>
    /// Camera whose view is kept inside the allowed bounds.
    /// </summary>
    public class BoundedCamera : MonobehSingleton<BoundedCamera>
    {
        public Bounds bounds;

        Camera Camera => GetComponent<Camera>();

        public Bounds ActualBounds
        {
            get
            {
                float h = 2f * Camera.orthographicSize;
                return new Bounds(transform.position, new Vector3(h * Camera.aspect, h, 0f));
            }
            set { SetCamera(value); }
        }

        /// <summary>
        /// The wanted view clamped to the allowed bounds and the camera's aspect.
        /// </summary>
        public Bounds Sample(Bounds wanted)
        {
            float aspect = Camera.aspect;
            // The view covers the wanted area, but no more than the allowed one.
            float h = Mathf.Max(wanted.size.y, wanted.size.x / aspect);
            h = Mathf.Min(h, Mathf.Min(bounds.size.y, bounds.size.x / aspect));
            var half = new Vector3(h * aspect, h, 0f) * 0.5f;
            var c = wanted.center;
            c.x = Mathf.Clamp(c.x, bounds.min.x + half.x, bounds.max.x - half.x);
            c.y = Mathf.Clamp(c.y, bounds.min.y + half.y, bounds.max.y - half.y);
            return new Bounds(c, half * 2f);
        }

        public void SetCamera(Bounds bounds)
        {
            Camera.orthographicSize = bounds.size.y * 0.5f;
            transform.position = new Vector3(bounds.center.x, bounds.center.y, transform.position.z);
        }
    }
}
