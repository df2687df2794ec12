// Stand-in for TextMeshPro's TMP_InputField: holds the typed text; setting a new text sends
// onValueChanged, as typing does.
using UnityEngine;
using UnityEngine.Events;

namespace TMPro
{
    public class TMP_InputField : UnityEngine.UI.Selectable
    {
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();
        [SerializeField] string _text = "";

        public string text
        {
            get => _text;
            set
            {
                value ??= "";
                if (_text == value) return;
                _text = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
