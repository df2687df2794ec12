using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace EvbeRo.UI
{
    /// <summary>
    /// A goal's line in RetryLevelWindow: met or not, and its progress.
    /// </summary>
    public class ObjectiveToggle : MonoBehaviour
    {
        public Toggle toggle;
        public TMP_Text progress;

        public bool Completed
        {
            set { toggle.isOn = value; }
        }

        public void SetScore(int score, int target)
        {
            progress.text = string.Format("{0}/{1}", score, target);
        }
    }
}
