// Stand-in for Unity's UnityEngine.SceneManagement (Unity is a host program and is not rebuilt). Scenes
// are not written: loading a scene destroys the active scene's objects (not the DontDestroyOnLoad ones),
// makes a new empty active scene of that name, lets the host or test build its objects through
// Engine.SceneLoading, and raises sceneLoaded and activeSceneChanged. LoadSceneAsync loads over frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    internal class SceneData
    {
        public string name;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    public struct Scene
    {
        readonly SceneData _data;

        internal Scene(SceneData data) => _data = data;

        public string name => _data?.name;

        public GameObject[] GetRootGameObjects() => _data?.roots.Where(g => g).ToArray() ?? new GameObject[0];
    }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        internal static SceneData activeSceneData = new SceneData { name = "Main" };
        internal static SceneData dontDestroyScene = new SceneData { name = "DontDestroyOnLoad" };

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => new Scene(activeSceneData);

        internal static void ResetScenes()
        {
            activeSceneData = new SceneData { name = "Main" };
            dontDestroyScene = new SceneData { name = "DontDestroyOnLoad" };
            sceneLoaded = null;
            activeSceneChanged = null;
        }

        /// <summary>As in Unity, the scene loads at the start of the next frame.</summary>
        public static void LoadScene(string sceneName) => Engine.NextFrame(() => Activate(sceneName));

        /// <summary>The load advances over a few frames to 0.9, and activates the scene once
        /// allowSceneActivation is set.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Engine.StartCoroutine(null, Load(op, sceneName));
            return op;
        }

        static IEnumerator Load(AsyncOperation op, string sceneName)
        {
            while (op.progress < 0.9f)
            {
                yield return null;
                op.progress = Mathf.Min(0.9f, op.progress + 0.3f);
            }
            while (!op.allowSceneActivation) yield return null;
            yield return null;
            Activate(sceneName);
            op.Complete();
        }

        static void Activate(string sceneName)
        {
            var old = activeSceneData;
            foreach (var go in old.roots.ToArray()) go.DestroyNow();
            activeSceneData = new SceneData { name = sceneName };
            Engine.RaiseSceneLoading(sceneName);
            sceneLoaded?.Invoke(new Scene(activeSceneData), LoadSceneMode.Single);
            activeSceneChanged?.Invoke(new Scene(old), new Scene(activeSceneData));
        }
    }
}
