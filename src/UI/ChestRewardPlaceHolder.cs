using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace EvbeRo.UI
{
    /// <summary>
    /// One reward in ChestWindow: a booster icon or a plain icon, its amount, and the part that
    /// flies in.
    /// </summary>
    public class ChestRewardPlaceHolder : MonoBehaviour
    {
        public Transform FLY;
        public Image BoostIcon;
        public Image SimpleIcon;
        public TMP_Text counter;
    }
}
