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

        public GameObject Load(WindowContentType type, string path)
        {
            throw new NotImplementedException();
        }

        public IEnumerator LoadAsync(WindowContentType type, string cityName, string path, Action<GameObject> callback)
        {
            throw new NotImplementedException();
        }

        public bool CanLoad(WindowContentType type)
        {
            throw new NotImplementedException();
        }

        public void OnLoadFailed(string path)
        {
            throw new NotImplementedException();
        }

        public void TryFillResourcesCache(List<string> paths)
        {
            throw new NotImplementedException();
        }
    }
}
