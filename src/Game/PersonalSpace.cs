/*
 * Returns the servant point nearest to a transform by a linear scan, keeping the first point on
 * ties; with no points it returns null.
 */
using UnityEngine;

namespace EvbeRo.Game
{
    public class PersonalSpace : MonoBehaviour
    {
        public Transform[] servantPoints;

        public Transform GetClosestPointTo(Transform tr)
        {
            float distance = float.PositiveInfinity;
            Transform p = null;
            for (int i = 0; i < servantPoints.Length; i++)
            {
                var d = Vector3.Distance(tr.position, servantPoints[i].position);
                if (d < distance)
                {
                    distance = d;
                    p = servantPoints[i];
                }
            }
            return p;
        }
    }
}
