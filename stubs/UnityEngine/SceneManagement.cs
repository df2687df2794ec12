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
        static int _nextHandle;
        public readonly int handle = ++_nextHandle;
        public string name;
        public int buildIndex = -1;
        public bool isLoaded = true;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    public struct Scene
    {
        readonly SceneData _data;

        internal Scene(SceneData data) => _data = data;

        public string name => _data?.name;
        public int buildIndex => _data?.buildIndex ?? -1;
        public bool isLoaded => _data != null && _data.isLoaded;
        public int handle => _data?.handle ?? 0;
        public int rootCount => _data?.roots.Count ?? 0;

        public bool IsValid() => _data != null;

        public GameObject[] GetRootGameObjects() => _data?.roots.Where(g => g).ToArray() ?? new GameObject[0];

        public static bool operator ==(Scene a, Scene b) => a._data == b._data;
        public static bool operator !=(Scene a, Scene b) => a._data != b._data;
        public override bool Equals(object obj) => obj is Scene s && s._data == _data;
        public override int GetHashCode() => _data?.handle ?? 0;
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        internal static SceneData activeSceneData = new SceneData { name = "Main" };
        internal static SceneData dontDestroyScene = new SceneData { name = "DontDestroyOnLoad" };

        /// <summary>Scene names by build index, for loads by index; set by the host or a test.</summary>
        public static readonly List<string> BuildScenes = new List<string>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static int sceneCount => 1;

        public static int sceneCountInBuildSettings => BuildScenes.Count;

        public static Scene GetActiveScene() => new Scene(activeSceneData);

        public static Scene GetSceneByName(string name) =>
            activeSceneData.name == name ? GetActiveScene() : default;

        internal static void ResetScenes()
        {
            activeSceneData = new SceneData { name = "Main" };
            dontDestroyScene = new SceneData { name = "DontDestroyOnLoad" };
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(int sceneBuildIndex) => LoadScene(BuildScenes[sceneBuildIndex]);

        /// <summary>As in Unity, the scene loads at the start of the next frame.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.NextFrame(() => Activate(sceneName, mode));

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(BuildScenes[sceneBuildIndex]);

        /// <summary>The load advances over a few frames to 0.9, and activates the scene once
        /// allowSceneActivation is set.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Engine.StartDetached(Load(op, sceneName, mode));
            return op;
        }

        static IEnumerator Load(AsyncOperation op, string sceneName, LoadSceneMode mode)
        {
            while (op.progress < 0.9f)
            {
                yield return null;
                op.progress = Mathf.Min(0.9f, op.progress + 0.3f);
            }
            while (!op.allowSceneActivation) yield return null;
            yield return null;
            Activate(sceneName, mode);
            op.Complete();
        }

        static void Activate(string sceneName, LoadSceneMode mode)
        {
            var old = activeSceneData;
            var scene = new SceneData { name = sceneName, buildIndex = BuildScenes.IndexOf(sceneName) };
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in old.roots.ToArray()) go.DestroyNow();
                old.isLoaded = false;
                activeSceneData = scene;
                sceneUnloaded?.Invoke(new Scene(old));
            }
            var saved = activeSceneData;
            activeSceneData = scene;
            Engine.RaiseSceneLoading(sceneName);
            if (mode == LoadSceneMode.Additive) activeSceneData = saved;
            sceneLoaded?.Invoke(new Scene(scene), mode);
            if (mode == LoadSceneMode.Single) activeSceneChanged?.Invoke(new Scene(old), new Scene(scene));
        }
    }
}
