/*
 * Remembers the scene to load next and switches to the named loading scene through
 * ScenesController. The name is kept in memory only and is not saved.
 */
using EvbeRo.Configs;

namespace EvbeRo.State
{
    public class LoadingController : StateController<LoadingController>
    {
        string _sceneName;

        public LoadingController(GameState owner) : base(owner) { }

        public string SceneName => _sceneName;

        public void StartLoading(string sceneName, string loadingName)
        {
            _sceneName = sceneName;
            GoToLoadingScene(loadingName);
        }

        private void GoToLoadingScene(string loadingName)
        {
            StateController<ScenesController>.Instance.GoToScene(loadingName, false);
        }
    }
}
