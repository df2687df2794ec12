using EvbeRo.Events;
using EvbeRo.State;
using UnityEngine;
using UnityEngine.UI;

namespace EvbeRo.UI
{
    /// <summary>
    /// The main menu's play button: opens PlayWindow for the current level (the lives offer with no
    /// life left), or LastLevelWindow once every level is won, and plays its animator's "Animate"
    /// trigger on Animate_PlayButton.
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
            else if (StateController<LivesController>.Instance.Lives > 0)
                WindowManager.ShowWindow<PlayWindow>();
            else
                WindowManager.ShowWindow<AdditionalWindow>(w => w.Show("Live"));
        }

        private void OnAnimatePlayButton(Animate_PlayButton e)
        {
            GetComponent<Animator>().SetTrigger("Animate");
        }
    }
}
