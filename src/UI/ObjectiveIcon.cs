using EvbeRo.State;
using UnityEngine;
using UnityEngine.UI;

namespace EvbeRo.UI
{
    /// <summary>
    /// A goal's icon in windows and stage widgets: the sprite of its type (sprites in ObjectiveType
    /// order), and a trail shown while it flies.
    /// </summary>
    public class ObjectiveIcon : MonoBehaviour
    {
        [SerializeField]
        private ObjectiveType _type;
        public Sprite[] sprites;
        public GameObject trail;

        public ObjectiveType type
        {
            get { return _type; }
            set
            {
                _type = value;
                GetComponent<Image>().sprite = sprites[(int)value];
            }
        }

        /// <summary>
        /// The trail behind the icon on its flight to WinWindow's coin counter.
        /// </summary>
        public void ShowTrail()
        {
            trail.SetActive(true);
        }
    }
}
