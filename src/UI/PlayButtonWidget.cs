using System;
using UnityEngine;

namespace EvbeRo.UI
{
    /// <summary>
    /// The main menu's play button.
    /// </summary>
    public class PlayButtonWidget : MonoBehaviour
    {
        public void Init()
        {
            throw new NotImplementedException();
        }
    }
}
