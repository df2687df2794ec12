using EvbeRo.State;
using EvbeRo.UI;
using UnityEngine;

namespace EvbeRo
{
    /// <summary>
    /// Starter of a scene: creates the player state before the scene uses it and drives it from
    /// the frame loop and the application's focus and pause, and hands the back button to the windows.
    /// </summary>
    public abstract class CommonStarter<T> : MonobehSingleton<T> where T : CommonStarter<T>
    {
        protected override void Init()
        {
            GameState.TryCreate();
        }

        protected virtual void Start()
        {
        }

        void Update()
        {
            GameState.Instance.Update();
            // The device's back button closes the top window where that window allows it.
            if (Input.GetKeyDown(KeyCode.Escape))
                WindowManager.Instance.TryToHideByBackButton();
        }

        void OnApplicationFocus(bool focus)
        {
            GameState.Instance.OnAppFocus(focus);
        }

        void OnApplicationPause(bool pause)
        {
            GameState.Instance.OnAppPause(pause);
        }
    }
}
