using System;
using EvbeRo.State;
using UnityEngine;

namespace EvbeRo.UI
{
    /// <summary>
    /// PlayWindow's button for one booster.
    /// </summary>
    public class BoosterButton : MonoBehaviour
    {
        public BoosterName booster;

        public void SetupButton()
        {
            throw new NotImplementedException();
        }
    }
}
