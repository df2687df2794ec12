using UnityEngine.SceneManagement;

namespace EvbeRo.State
{
    public class ScenesController : StateController<ScenesController>
    {
        public const string MenuScene = "MainMenu";
        public const string LoadingScene = "Loading";

        public ScenesController(GameState owner) : base(owner) { }

        /// <summary>
        /// With loading, the loading scene loads the target; without, it loads at once.
        /// </summary>
        public void GoToScene(string sceneName, bool withLoading)
        {
            if (withLoading)
                StateController<LoadingController>.Instance.StartLoading(sceneName, LoadingScene);
            else
                SceneManager.LoadScene(sceneName);
        }

        public void ToMenu()
        {
            GoToScene(MenuScene, true);
        }
    }
}
