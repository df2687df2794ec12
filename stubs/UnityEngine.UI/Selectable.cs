// Stand-in for Unity UI's Selectable, Button and Toggle: data holders whose events work; a click is
// whoever plays the user (host, test) invoking onClick or setting isOn.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        [SerializeField] bool _isOn;

        /// <summary>Setting a new value sends onValueChanged, as in Unity.</summary>
        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
