using System.Collections.Generic;
using UnityEngine;

namespace EvbeRo.UI
{
    /// <summary>
    /// Spreads the active children evenly over the upper half of an ellipse, left to right.
    /// </summary>
    public class SemiEllipseLayout : MonoBehaviour
    {
        public float radiusX = 300f;
        public float radiusY = 150f;

        void LateUpdate()
        {
            var items = new List<Transform>();
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf)
                    items.Add(child);
            }
            for (int i = 0; i < items.Count; i++)
            {
                // A single child sits at the top.
                float angle = items.Count == 1 ? Mathf.PI / 2 : Mathf.PI * (1f - (float)i / (items.Count - 1));
                items[i].localPosition = new Vector3(Mathf.Cos(angle) * radiusX, Mathf.Sin(angle) * radiusY, 0f);
            }
        }
    }
}
