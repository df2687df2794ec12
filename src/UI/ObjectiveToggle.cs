using System;
using UnityEngine;

namespace EvbeRo.UI
{
    /// <summary>
    /// A goal's line in RetryLevelWindow: met or not, and its progress.
    /// </summary>
    public class ObjectiveToggle : MonoBehaviour
    {
        public bool Completed
        {
            set { throw new NotImplementedException(); }
        }

        public void SetScore(int score, int target)
        {
            throw new NotImplementedException();
        }
    }
}
