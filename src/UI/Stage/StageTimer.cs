using System;
using UnityEngine;

namespace EvbeRo.UI.Stage
{
    /// <summary>
    /// The level's timer on the stage UI; it can be paused by owner.
    /// </summary>
    public class StageTimer : MonoBehaviour
    {
        public void PauseBy(object owner)
        {
            throw new NotImplementedException();
        }

        public void UnpauseBy(object owner)
        {
            throw new NotImplementedException();
        }
    }
}
