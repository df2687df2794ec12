using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EvbeRo.UI
{
    /// <summary>
    /// Loads window prefabs for WindowManager.
    /// </summary>
    public class WindowContentLoader
    {
        private Dictionary<string, GameObject> _cache = new Dictionary<string, GameObject>();

        public static WindowContentLoader CreateInstance()
        {
            return new WindowContentLoader();
        }

        /// <summary>
        /// Windows come from Resources, so they are registered by path, not by bare name.
        /// </summary>
        public bool UseOnlyNames
        {
            get { return false; }
        }

        /// <summary>
        /// Both content types are prefabs in Resources.
        /// </summary>
        public GameObject Load(WindowContentType type, string path)
        {
            GameObject prefab;
            if (!_cache.TryGetValue(path, out prefab) || !prefab)
            {
                prefab = Resources.Load<GameObject>(path);
                _cache[path] = prefab;
            }
            return prefab;
        }

        /// <summary>
        /// The prefab is handed on a frame later, as an asynchronous load would.
        /// </summary>
        public IEnumerator LoadAsync(WindowContentType type, string cityName, string path, Action<GameObject> callback)
        {
            yield return null;
            callback(Load(type, path));
        }

        public bool CanLoad(WindowContentType type)
        {
            return true;
        }

        public void OnLoadFailed(string path)
        {
            Debug.LogErrorFormat("WindowContentLoader. Can't load '{0}'", path);
        }

        public void TryFillResourcesCache(List<string> paths)
        {
            paths.ForEach(p => Load(WindowContentType.Resources, p));
        }
    }
}
