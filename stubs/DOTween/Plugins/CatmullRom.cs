// Stand-in for DOTween's path plugin (DG.Tweening.Plugins): the point on a Catmull-Rom curve through
// waypoints, each stretch taking time in proportion to its length.
using System;
using UnityEngine;

namespace DG.Tweening.Plugins
{
    static class CatmullRom
    {
        internal static Vector3 Point(Vector3[] pts, float p)
        {
            int n = pts.Length - 1;
            var lengths = new float[n];
            float d = 0f;
            for (int i = 0; i < n; i++) d += lengths[i] = Vector3.Distance(pts[i], pts[i + 1]);
            d *= p;
            int s = 0;
            while (s < n - 1 && d > lengths[s]) d -= lengths[s++];
            float u = lengths[s] > 0f ? Mathf.Clamp01(d / lengths[s]) : 1f;
            Vector3 a = pts[Math.Max(s - 1, 0)], b = pts[s], c = pts[s + 1], e = pts[Math.Min(s + 2, n)];
            return 0.5f * (2f * b + (c - a) * u + (2f * a - 5f * b + 4f * c - e) * (u * u) + (3f * b - a - 3f * c + e) * (u * u * u));
        }
    }
}
