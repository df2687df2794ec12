using EvbeRo.State;
using UnityEngine;

namespace EvbeRo.UI
{
    /// <summary>
    /// A goal's icon in windows and stage widgets.
    /// </summary>
    public class ObjectiveIcon : MonoBehaviour
    {
        public ObjectiveType type;
        public GameObject trail;

        /// <summary>
        /// The trail behind the icon on its flight to WinWindow's coin counter.
        /// </summary>
        public void ShowTrail()
        {
            trail.SetActive(true);
        }
    }
}
