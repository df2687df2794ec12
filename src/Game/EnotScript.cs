using UnityEngine;

namespace EvbeRo.Game
{
    /// <summary>
    /// The raccoon of the newspaper stand, tapped in tap mode.
    /// </summary>
    public class EnotScript : MonoBehaviour
    {
        public void Tap()
        {
            GetComponent<Animator>().SetTrigger("Tap");
        }
    }
}
