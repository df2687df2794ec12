/*
 * Gives each MonoBehaviour subclass T one static instance, found lazily in the active scene or
 * registered in Awake. Init runs once per object, on whichever of those two paths reaches the
 * object first.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace EvbeRo
{
    /// <summary>
    /// Note: treat it as abstract. Use an actual singleton
    /// </summary>
    public abstract class MonobehSingleton : MonoBehaviour {
        
    }

    public abstract class MonobehSingleton<T> : MonobehSingleton where T : MonobehSingleton<T> {
        private static T _instance;
        protected bool _isInited;
        
        public static T Instance {
            get {
                // Searches the active scene's root objects in order, including inactive children;
                // if none holds a T, the last assignment leaves _instance null and null is
                // returned.
                if (!_instance) {
                    Scene activeScene = SceneManager.GetActiveScene();
                    foreach (var go in activeScene.GetRootGameObjects()) {
                        _instance = go.GetComponentInChildren<T>(true);
                        if (_instance) {
                            if (! _instance._isInited) {
                                _instance.Init();
                                _instance._isInited = true;
                            }
                            return _instance;
                        }
                    }
                }
                return _instance;
            }
        }

        virtual protected void Awake() {
            // A second object only logs a warning; it still runs its own Init and then replaces
            // the stored instance.
            if (_instance != null && _instance != this) {
                Debug.LogWarningFormat("MonobehSingleton({0}) already created!", typeof (T));
            }
            if (!_isInited) {
                Init();
                _isInited = true;
            }
            _instance = this as T;
        }

        virtual protected void Init() {}
        virtual protected void OnDestroy(){
            // Only the registered instance clears the slot, so destroying a duplicate leaves the
            // registered one in place.
            if(_instance==this){
                _instance = null;
            }
        }
    }
}
