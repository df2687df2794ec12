/*
 * The base for objective widgets. GetIcon finds the first child ObjectiveIcon, including inactive
 * ones.
 */
using UnityEngine;

namespace EvbeRo.UI.Stage
{
    public abstract class ObjWidget : MonoBehaviour
    {
        public virtual ObjectiveIcon GetIcon()
        {
            return GetComponentInChildren<ObjectiveIcon>(true);
        }
    }
}
