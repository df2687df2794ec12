// Part of the CI.HttpClient stand-in: the hidden runner that delivers the responses' callbacks on the frame
// loop. It lives on its own DontDestroyOnLoad object; a runner destroyed (Engine.Reset) drops its callbacks.
using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace CI.HttpClient
{
    internal class HttpCallbackRunner : MonoBehaviour
    {
        static HttpCallbackRunner _current;
        readonly ConcurrentQueue<Action> _callbacks = new ConcurrentQueue<Action>();

        /// <summary>The live runner, created on the caller's (the game's) thread when there is none.</summary>
        internal static HttpCallbackRunner Current
        {
            get
            {
                if (_current == null)
                {
                    var go = new GameObject("CI.HttpClient");
                    DontDestroyOnLoad(go);
                    _current = go.AddComponent<HttpCallbackRunner>();
                }
                return _current;
            }
        }

        internal void Enqueue(Action callback) => _callbacks.Enqueue(callback);

        void Update()
        {
            while (_callbacks.TryDequeue(out var callback)) callback();
        }
    }
}
