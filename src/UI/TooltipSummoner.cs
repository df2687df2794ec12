using System;
using UnityEngine;

namespace EvbeRo.UI
{
    /// <summary>
    /// Shows a tooltip on tap: the text given by SetText, or the translation of localeText.
    /// </summary>
    public class TooltipSummoner : MonoBehaviour
    {
        public string localeText;

        public void SetText(string text)
        {
            throw new NotImplementedException();
        }
    }
}
