using EvbeRo.Events;
using EvbeRo.State;
using UnityEngine;
using UnityEngine.UI;

namespace EvbeRo.UI
{
    /// <summary>
    /// The main menu's play button: opens PlayWindow for the current level, or LastLevelWindow once
    /// every level is won, and plays its animator's "Animate" trigger on Animate_PlayButton.
    /// </summary>
    public class PlayButtonWidget : MonoBehaviour
    {
        public void Init()
        {
            GetComponent<Button>().onClick.AddListener(ShowPlayWindow);
            EventManager.Subscribe<Animate_PlayButton>(this, OnAnimatePlayButton);
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<Animate_PlayButton>(OnAnimatePlayButton);
        }

        private void ShowPlayWindow()
        {
            if (StateController<ProgressController>.Instance.IsLevelsEnded())
                WindowManager.ShowWindow<LastLevelWindow>();
            else
                WindowManager.ShowWindow<PlayWindow>();
        }

        private void OnAnimatePlayButton(Animate_PlayButton e)
        {
            GetComponent<Animator>().SetTrigger("Animate");
        }
    }
}
