using EvbeRo.State;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EvbeRo.UI
{
    /// <summary>
    /// Shows a tooltip on tap: the text given by SetText, or the translation of localeText.
    /// </summary>
    public class TooltipSummoner : MonoBehaviour, IPointerClickHandler
    {
        public string localeText;

        private string _text;

        public string Text
        {
            get { return _text ?? StateController<LocaleController>.Instance.Trans(localeText); }
        }

        public void SetText(string text)
        {
            _text = text;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            Debug.LogFormat("Tooltip: {0}", Text);
        }
    }
}
