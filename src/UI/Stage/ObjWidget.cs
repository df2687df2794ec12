using UnityEngine;

namespace EvbeRo.UI.Stage
{
    public abstract class ObjWidget : MonoBehaviour
    {
        /// <summary>
        /// Inactive children are searched too; returns null when no ObjectiveIcon exists.
        /// </summary>
        public virtual ObjectiveIcon GetIcon()
        {
            var iconComp = this.GetComponentInChildren<ObjectiveIcon>(true);
            if (iconComp != null)
            {
                return iconComp;
            }

            return null;
        }
    }
}
