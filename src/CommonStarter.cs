using EvbeRo.State;

namespace EvbeRo
{
    /// <summary>
    /// Starter of a scene: creates the player state before the scene uses it and drives it from
    /// the frame loop and the application's focus and pause.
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
