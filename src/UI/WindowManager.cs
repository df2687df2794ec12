/*
 * Runs the game's modal windows through a singleton that is created the first time it is needed.
 * Window types map to loadable content, and a window opens from an instance cache, from a prefab
 * cache, or by a synchronous or coroutine load. A stack records which window is on top. The stack
 * changes only through Window_StateChange events: it pushes on Appear and pops on Disapper or
 * Hidden. Each new top window re-stacks the shared backdrop and its sort order and fires
 * Window_TopWindowChange. Requests that arrive while anything is shown, queued or loading wait in
 * a FIFO queue, which drains once the stack is empty.
 */
using EvbeRo.Events;
using EvbeRo.State;
using EvbeRo.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EvbeRo.UI
{
    /// <summary>
    /// The static tables, the loader, the loading window and the quit flag live outside any one
    /// instance, so a manager created again after the old one is destroyed reuses them.
    /// </summary>
    public class WindowManager : MonoBehaviour
    {
        #region STATIC

        /// <summary>
        /// Types in this list get one reused instance from _instanceCache, which is deactivated
        /// while idle. Other types get a fresh copy from _prefabCache or from a load each time they
        /// are shown.
        /// </summary>
        private static List<Type> KeepAliveWindows = new List<Type>()
        {
            typeof(AdditionalWindow),
            typeof(FacebookConflictWindow),
            typeof(LastLevelWindow),
            typeof(LevelFailedWindow),
            typeof(PauseWindow),
            typeof(RetryLevelWindow),
            typeof(SettingsWindow),
            typeof(ShopWindow),
            typeof(WinWindow),
            typeof(LevelExitWindow),
            typeof(EnterNameWindow)
        };

        /// <summary>
        /// Every type listed here is also in KeepAliveWindows, so each preloaded window ends up
        /// instantiated and parked in the instance cache by OnCacheLoaded.
        /// </summary>
        private static List<Type> PreloadWindows = new List<Type>()
        {
            typeof(AdditionalWindow),
            typeof(FacebookConflictWindow),
            typeof(LastLevelWindow),
            typeof(LevelFailedWindow),
            typeof(PauseWindow),
            typeof(RetryLevelWindow),
            typeof(SettingsWindow),
            typeof(ShopWindow),
            typeof(WinWindow),
            typeof(LevelExitWindow),
            typeof(EnterNameWindow)
        };

        /// <summary>
        /// When true, RegisterForEvents switches every registered window's HideAction to Destroy.
        /// </summary>
        private static bool ForceDestroy = false;

        /// <summary>
        /// Maps a window component type to its content type and identifier. Init fills it once, and
        /// ShowWindow loads, IsWindowReadyDirect and preloading read it; an unknown type is only
        /// logged.
        /// </summary>
        private static Dictionary<Type, ContentInfo> TypeInfos =
            new Dictionary<Type, ContentInfo>(100);
        /// <summary>
        /// Keyed by content name and read by LoadContentDirect; a name without an entry only
        /// produces a log line.
        /// </summary>
        private static Dictionary<string, ContentInfo> ContentInfos =
            new Dictionary<string, ContentInfo>(30);
        /// <summary>
        /// Collects the identifiers of Resources-type entries so that OnInitComplete can hand them
        /// to the loader's resource cache.
        /// </summary>
        private static List<string> ResourcePathes = new List<string>();
        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so this static flag keeps a re-created manager
        /// from registering the same types a second time.
        /// </summary>
        private static bool PathesInited = false;
        /// <summary>
        /// Created by the first Init and kept for later managers.
        /// </summary>
        private static WindowContentLoader Loader = null;

        /// <summary>
        /// Reading this creates the manager if none is alive, so the public static calls can bring
        /// the manager into being.
        /// </summary>
        public static WindowManager Instance
        {
            get
            {
                TryInitialize();
                return _instance;
            }
        }
        private static WindowManager _instance = null;

        /// <summary>
        /// Holds the first LoadingWindow that was instantiated. ShowWindowDirect then only
        /// reactivates it instead of loading it again, and DontDestroyOnLoad keeps it across scene
        /// loads.
        /// </summary>
        private static WindowController loadingWindow;

        /// <summary>
        /// Unity's overloaded bool treats a destroyed manager as missing. AddComponent runs Awake
        /// before Init, so the event subscription is in place before any content is registered.
        /// </summary>
        public static void TryInitialize()
        {
            if (!_instance)
            {
                GameObject go = new GameObject("[WindowManager]");
                _instance = go.AddComponent<WindowManager>();
                _instance.Init();
            }
        }

        /// <summary>
        /// Unlike Instance, this check never creates a manager.
        /// </summary>
        public static bool IsInitialized()
        {
            return _instance != null;
        }

        #endregion

        private RectTransform _currentUIParent = null;
        /// <summary>
        /// The (object) cast tests the plain reference, so the lookup by name runs only on the
        /// first read. An active object named UICanvas must exist at that moment, because
        /// GetComponent is called on the result of Find.
        /// </summary>
        private RectTransform CurrentUIParent
        {
            get
            {
                if ((object)_currentUIParent == null)
                {
                    GameObject canvasGo = GameObject.Find("UICanvas");
                    _currentUIParent = canvasGo.GetComponent<RectTransform>();
                }
                return _currentUIParent;
            }
        }

        /// <summary>
        /// The top of this stack is the current window. Only OnShow pushes and only OnHide or
        /// SafeRemoveWindowFromStack remove entries.
        /// </summary>
        private Stack<WindowController> _windows = new Stack<WindowController>();

        /// <summary>
        /// Loads and instantiates the backdrop synchronously on first use, and again after it has
        /// been destroyed. If the load fails the getter returns null.
        /// </summary>
        public WindowBackground Background
        {
            get
            {
                if (!_background)
                {
                    var backgroundPrefab = Loader.Load(WindowContentType.Resources, "Windows/BlackScreen");
                    if (backgroundPrefab)
                    {
                        var bgGo = Instantiate(backgroundPrefab);
                        _background = bgGo.GetComponent<WindowBackground>();
                        _background.Init(this);
                    }
                }
                return _background;
            }
        }
        private WindowBackground _background = null;

        /// <summary>
        /// Null when no window is on the stack.
        /// </summary>
        public WindowController CurrentWindow
        {
            get
            {
                if (_windows.Count > 0)
                {
                    return _windows.Peek();
                }
                return null;
            }
        }

        /// <summary>
        /// Prefabs per window type, used for types not in KeepAliveWindows; every show instantiates
        /// a new copy.
        /// </summary>
        private Dictionary<Type, GameObject> _prefabCache = new Dictionary<Type, GameObject>();
        /// <summary>
        /// One live, reactivated instance per keep-alive type. Only preloading fills it; a window
        /// opened through LoadWindow is not added.
        /// </summary>
        private Dictionary<Type, WindowController> _instanceCache = new Dictionary<Type, WindowController>();

        /// <summary>
        /// Shared by the async window load and WaitForDestoy. While it is set, HasWindows is true
        /// and a new async window load is refused.
        /// </summary>
        private Coroutine _loadCoro = null;
        private bool _isLoading = false;
        /// <summary>
        /// Static and set on quit. Every public entry point checks it, so calls during shutdown
        /// never reach Instance and never create a new manager object.
        /// </summary>
        private static bool _isClosing = false;

        /// <summary>
        /// Deferred window shows and callbacks, run in order by OnHide once the stack is empty.
        /// </summary>
        private Queue<WindowAction> _queue = new Queue<WindowAction>();

        /// <summary>
        /// Counts pending work as well as shown windows. A window still loading, or a queued
        /// request, is enough to make callers enqueue instead of showing.
        /// </summary>
        public bool HasWindows
        {
            get
            {
                return (CurrentWindow != null)
                    || (_queue.Count > 0)
                    || (_loadCoro != null)
                    || _isLoading;
            }
        }
        /// <summary>
        /// True when no deferred window or callback is waiting.
        /// </summary>
        private bool IsQueueEmpty
        {
            get
            {
                return _queue.Count == 0;
            }
        }

        private void OnApplicationQuit()
        {
            _isClosing = true;
        }

        #region PUBLIC_API

        /// <summary>
        /// Goes through Instance, so registering a window creates the manager if needed.
        /// </summary>
        public static void Register(WindowController window)
        {
            if (_isClosing)
            {
                return;
            }

            Instance.RegisterForEvents(window);
        }

        /// <summary>
        /// Checks _instance first, so unregistering never creates a manager.
        /// </summary>
        public static void Unregister(WindowController window)
        {
            if (_isClosing)
            {
                return;
            }

            if (_instance)
            {
                Instance.UnregisterFromEvents(window);
                if (!_instance.HasWindows)
                {
                    CleanUp();
                }
            }
        }

        private static void CleanUp()
        {
        }

        /// <summary>
        /// Uses the caches or an async load. It does nothing if an active object of type T already
        /// exists.
        /// </summary>
        public static void ShowWindow<T>(Action<T> init = null)
            where T : Component
        {
            if (_isClosing)
            {
                return;
            }

            Instance.ShowWindowDirect(init);
        }

        /// <summary>
        /// Loads synchronously when no cache hit occurs, and skips the check for an existing object
        /// of type T.
        /// </summary>
        public static void ShowWindowImmediate<T>(Action<T> init = null)
            where T : Component
        {
            if (_isClosing)
            {
                return;
            }

            Instance.ShowWindowDirect(init, true);
        }

        /// <summary>
        /// Keeps at most one deferred entry from this path. For example, with window A shown and
        /// the queue empty, a call for B enqueues B; a later call for C finds B queued and is
        /// dropped.
        /// </summary>
        public static void ShowOrEnqueueSingleWindow<T>(Action<T> init = null)
            where T : Component
        {
            if (_isClosing)
            {
                return;
            }

            if (Instance.HasWindows)
            {
                if (Instance.IsQueueEmpty)
                {
                    Instance.EnqueueWindowDirect(init);
                }
            }
            else
            {
                Instance.ShowWindowDirect(init);
            }
        }

        /// <summary>
        /// Runs the action at once when nothing is shown, queued or loading; otherwise it runs in
        /// turn after earlier queue entries.
        /// </summary>
        public static void EnqueueCallback(Action action)
        {
            if (_isClosing)
            {
                return;
            }

            if (Instance.HasWindows)
            {
                Instance.EnqueueCallbackDirect(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Loads with an empty city name; the path is the content identifier plus "_" plus param.
        /// </summary>
        public static void LoadCommonContent(string name, string param, Action<GameObject> callback)
        {
            if (_isClosing)
            {
                return;
            }

            Instance.LoadContentDirect(name, param, string.Empty, callback);
        }

        /// <summary>
        /// The city name is both the path suffix and the loader's city argument. For example,
        /// identifier "Windows/Map" and city "north" give the path "Windows/Map_north".
        /// </summary>
        public static void LoadCityContent(string name, string cityName, Action<GameObject> callback)
        {
            if (_isClosing)
            {
                return;
            }

            Instance.LoadContentDirect(name, cityName, cityName, callback);
        }

        /// <summary>
        /// Asks the loader only about the content type, not the identifier. Before any manager has
        /// run Init the table is empty, so the result is false with a log line.
        /// </summary>
        public static bool IsWindowReadyDirect<T>()
            where T : Component
        {
            if (_isClosing)
            {
                return false;
            }

            ContentInfo info;
            if (TypeInfos.TryGetValue(typeof(T), out info))
            {
                return Loader.CanLoad(info.Type);
            }
            else
            {
                Debug.LogFormat("Unknown window type: {0}.", typeof(T));
                return false;
            }
        }

        #endregion

        #region UNITY_CALLBACKS

        /// <summary>
        /// Window_StateChange events are the only way windows enter or leave the stack.
        /// </summary>
        private void Awake()
        {
            EventManager.Subscribe<Window_StateChange>(this, OnWindowStateChanged);
        }

        /// <summary>
        /// Releases any pause still held by an async load. This step is skipped during quit, and
        /// _instance is cleared only when it points to this object.
        /// </summary>
        private void OnDestroy()
        {
            EventManager.Unsubscribe<Window_StateChange>(OnWindowStateChanged);

            if (!_isClosing)
            {
                StateController<PauseController>.Instance.UnpauseBy(this);
            }

            if (_instance == this)
            {
                _instance = null;
            }
        }

        #endregion

        #region EVENT_HANDLERS

        /// <summary>
        /// The only per-window setup done on registration.
        /// </summary>
        private void RegisterForEvents(WindowController window)
        {
            if (ForceDestroy)
            {
                window.HideAction = WindowController.HideActionType.Destroy; //yes... it's looks like a hack
            }
        }

        private void UnregisterFromEvents(WindowController window)
        {
            //nothing
        }

        /// <summary>
        /// Hidden pops only a window still on the stack, so a window that already left through
        /// Disapper is not processed twice.
        /// </summary>
        private void OnWindowStateChanged(Window_StateChange e)
        {
            WindowController window = e.Window;
            switch (e.State)
            {
                case WindowController.WindowState.Appear:
                    OnShow(window, e.Force);
                    break;
                case WindowController.WindowState.Disapper:
                    OnHide(window);
                    break;
                case WindowController.WindowState.Hidden:
                    if (_windows.Contains(window))
                    {
                        OnHide(window);
                    }
                    break;
                default:
                    //ignore
                    break;
            }
        }

        /// <summary>
        /// The back button uses the same BackgroundHide flag as a backdrop click.
        /// </summary>
        public bool IsClosableByBackButton(WindowController window)
        {
            return window.BackgroundHide;
        }

        /// <summary>
        /// CheckLayers runs before the push so that it compares against the old top window.
        /// </summary>
        private void OnShow(WindowController window, bool force)
        {
            CheckLayers(window);
            _windows.Push(window);
            SetupLayers(window, Background, force);
        }

        /// <summary>
        /// Only logs. A window without an override canvas counts as order 0. Example: a current
        /// window at order 10 with MaxOrderInLayer 15, and a new window at 12, logs only the
        /// max-order message.
        /// </summary>
        private void CheckLayers(WindowController newWindow)
        {
            WindowController current = _windows.Count > 0 ? _windows.Peek() : null;
            if (current)
            {
                int currentMin = 0;
                if (current.OverrideCanvas)
                {
                    currentMin = current.OverrideCanvas.sortingOrder;
                }

                int currentMax = current.MaxOrderInLayer;

                int newOrder = 0;
                if (newWindow.OverrideCanvas)
                {
                    newOrder = newWindow.OverrideCanvas.sortingOrder;
                }
                if (newOrder < currentMin)
                {
                    Debug.LogFormat("New window order = {0} < current min window order = {1} (new: {2}, old: {3})", newOrder, currentMin, newWindow, current);
                }
                if (newOrder < currentMax)
                {
                    Debug.LogFormat("New window order = {0} < current max window order = {1} (new: {2}, old: {3})", newOrder, currentMax, newWindow, current);
                }
            }
        }

        /// <summary>
        /// A non-top window is cut out of the stack without touching the top. Popping the top
        /// restores the window below it; popping the last window hides the backdrop and drains the
        /// queue.
        /// </summary>
        private void OnHide(WindowController window)
        {
            if (_windows.Count < 1)
            {
                return;
            }

            if (window != _windows.Peek())
            {
                //warning. maybe different (semi)stack assertion version is necessary 
                //(e.g. debugbutton upload window hidden while pause window is visible and etc.)
                Debug.LogFormat(
                    "Try to hide non-top window ({0} instead of {1}).",
                    window,
                    _windows.Peek());
                // A lower window leaves the stack by itself; the top window stays.
                SafeRemoveWindowFromStack(window);
                return;
            }

            _windows.Pop();

            if (_windows.Count > 0)
            {
                WindowController prevTopWindow = _windows.Peek();
                SetupLayers(prevTopWindow, Background, false);

                // SetupLayers has just moved the restored window last; this moves the closing
                // window after it again in sibling order.
                window.CachedTransform.SetAsLastSibling();
                // A suspended window below is woken only once it becomes the top again.
                if (prevTopWindow.IsSuspended)
                {
                    prevTopWindow.WakeUp();
                }

                Debug.LogFormat("{0} now is top window.", prevTopWindow);
            }
            else
            {
                Background.Hide(!window.WithBackground);

                // The queue advances only when the stack becomes empty, and goes on to the next
                // action until one opens a window or starts loading one.
                while (_queue.Count > 0 && _windows.Count == 0 && _loadCoro == null && !_isLoading)
                {
                    Debug.LogFormat("Show enqueued window/make enqueued action.");
                    WindowAction nextAction = _queue.Dequeue();
                    // Null entries are skipped and the loop keeps going.
                    if (nextAction != null)
                    {
                        // A callback that starts an async show sets _isLoading, which ends the
                        // loop. Example: with the queue holding callback X and then window B, X
                        // runs and the loop continues; B starts loading and the loop stops with
                        // the queue empty.
                        nextAction.Callback();
                    }
                }
            }
        }

        /// <summary>
        /// ToArray lists the stack from top to bottom, so pushing from the end back restores the
        /// order. Example: C,B,A minus B gives the list [C,A]; pushing A then C leaves C on top.
        /// Every occurrence of the window is removed.
        /// </summary>
        private void SafeRemoveWindowFromStack(WindowController window)
        {
            List<WindowController> windowList =
                new List<WindowController>(_windows.ToArray());
            windowList.RemoveAll(item => item == window);
            _windows.Clear();
            for (int i = windowList.Count - 1; i >= 0; i--)
            {
                _windows.Push(windowList[i]);
            }
        }

        /// <summary>
        /// Destroyed entries fail Unity's bool check and are skipped.
        /// </summary>
        private bool HasWindowsWithBackground()
        {
            foreach (var window in _windows)
            {
                if (window && window.WithBackground)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Moves the backdrop under a window that wants one. Otherwise the backdrop is reset only
        /// if no stacked window still wants it.
        /// </summary>
        private void SetupLayers(WindowController window, WindowBackground background, bool force)
        {
            if (background)
            {
                if (window.WithBackground)
                {
                    background.Show(force);
                    background.CachedTransform
                        .SetParent(window.CachedTransform.parent, false);
                    background.CachedTransform
                        .SetAsLastSibling();
                    SetupOrderInLayer(window, background);
                }
                else
                {
                    if (!HasWindowsWithBackground())
                        background.Resetup();
                }
            }

            // With a ShopWindow on top, the windows below are left as they are instead of being
            // soft-hidden.
            if (window.Type != WindowType.ShopWindow)//DIRT HACK for shop... 
                _windows.ForEach(w =>
                {
                    if (w != window)
                        w.SoftHide();
                    else
                        w.SoftShow();
                });
            window.CachedTransform.SetAsLastSibling();

            // Fired both when a window is shown and when a lower window becomes the top again.
            EventManager.Fire(new Window_TopWindowChange(window));
        }

        /// <summary>
        /// Places the backdrop one step below the window. Example: window order 10 sets the
        /// backdrop to override with order 9. A window with no override canvas gives order 0, so
        /// overrideSorting is turned off and the order is set to -1.
        /// </summary>
        private void SetupOrderInLayer(WindowController window, WindowBackground background)
        {
            int windowOrder = 0;
            if (window.OverrideCanvas)
            {
                windowOrder = window.OverrideCanvas.sortingOrder;
            }
            if (background.OverrideCanvas)
            {
                background.OverrideCanvas.overrideSorting = windowOrder > 0;
                background.OverrideCanvas.sortingOrder = windowOrder - 1;
            }
        }

        #endregion

        /// <summary>
        /// The event fires with the top window even when that window refuses to close.
        /// </summary>
        public void TryToHideByBackgroundClick()
        {
            if (_windows.Count > 0)
            {
                WindowController topWindow = _windows.Peek();
                if (topWindow.BackgroundHide)
                {
                    topWindow.Hide();
                }

                EventManager.Fire(new Window_TryHideByBackground(topWindow));
            }
        }

        public void TryToHideByBackButton()
        {
            if (_windows.Count > 0)
            {
                WindowController topWindow = _windows.Peek();
                if (IsClosableByBackButton(topWindow))
                {
                    topWindow.Hide();
                }
            }
        }

        /// <summary>
        /// Hide pops a shown top window synchronously through the Disappear event. It stops at the
        /// first window not closable by backdrop or left on top by Hide (one still appearing), and
        /// the callback runs either way.
        /// </summary>
        public void TryToHideAllWindows(Action callback)
        {
            while (_windows.Count > 0)
            {
                WindowController window = _windows.Peek();
                if (!window.BackgroundHide)
                {
                    break;
                }

                window.Hide();
                // Without this check, a window that stays on top after Hide would be peeked and
                // hidden again forever.
                if (CurrentWindow == window)
                {
                    break;
                }
            }

            callback?.Invoke();
        }

        /// <summary>
        /// A LoadingWindow that is already kept is only reactivated, and nothing else in this
        /// method runs for it.
        /// </summary>
        private void ShowWindowDirect<T>(Action<T> init = null, bool immediate = false)
            where T : Component
        {
            Type type = typeof(T);

            if (type == typeof(LoadingWindow) && loadingWindow != null)
            {
                loadingWindow.SetActive(true);
                return;
            }

            Debug.LogFormat("ShowWindowDirect: {0}, {1}", type, immediate);

            // FindObjectOfType sees only active objects, so instances parked inactive in the
            // instance cache do not block a show.
            if (FindObjectOfType<T>() && !immediate)
            {
                return; //forbidden double show (e.g. back button & animation finished)
            }

            // Keep-alive types try the instance cache and all other types try the prefab cache;
            // either miss falls back to a load.
            if (IsInstanceCacheWindow(type))
            {
                if (!TryLoadFromInstanceCache(init))
                {
                    LoadWindow(init, immediate);
                }
            }
            else
            {
                if (!TryLoadFromPrefabCache(init))
                {
                    LoadWindow(init, immediate);
                }
            }
        }

        private bool IsInstanceCacheWindow(Type type)
        {
            return KeepAliveWindows.Contains(type);
        }

        /// <summary>
        /// The entry stays in the cache after the show, so the same object comes back each time. An
        /// entry whose object was destroyed is removed, so the next show loads the window again.
        /// </summary>
        private bool TryLoadFromInstanceCache<T>(Action<T> init = null)
            where T : Component
        {
            Type type = typeof(T);

            WindowController cached = null;
            if (_instanceCache.TryGetValue(type, out cached))
            {
                if (cached)
                {
                    cached.SetActive(true);

                    WindowController controller = cached.GetComponent<WindowController>();
                    if (controller)
                    {
                        Debug.LogFormat("Show window from instance cache: {0}", typeof(T));
                        OpenWindow(controller, init);
                        return true;
                    }
                }
                else
                {
                    _instanceCache.Remove(type);
                }
            }

            return false;
        }

        /// <summary>
        /// A null or destroyed prefab entry is dropped and the caller falls back to loading.
        /// </summary>
        private bool TryLoadFromPrefabCache<T>(Action<T> init = null)
            where T : Component
        {
            Type type = typeof(T);

            GameObject go = null;
            if (_prefabCache.TryGetValue(type, out go))
            {
                if (go)
                {
                    GameObject newGo = GameObject.Instantiate(go);
                    if (newGo)
                    {
                        WindowController controller = newGo.GetComponent<WindowController>();
                        if (controller)
                        {
                            Debug.LogFormat("Show window from prefab cache: {0}", typeof(T));
                            OpenWindow(controller, init);
                            return true;
                        }
                    }
                }
                else
                {
                    _prefabCache.Remove(type);
                }
            }

            return false;
        }

        /// <summary>
        /// Types not registered in Init are only logged and never shown.
        /// </summary>
        private void LoadWindow<T>(Action<T> init, bool immediate) 
            where T : Component
        {
            ContentInfo info;
            if (TypeInfos.TryGetValue(typeof(T), out info))
            {
                if (immediate)
                {
                    LoadWindowAndInstance<T>(info.Type, info.Identifier, init);
                }
                else
                {
                    LoadWindowAsyncAndInstance<T>(info.Type, info.Identifier, init);
                }
            }
            else
            {
                Debug.LogFormat("Unknown window type: {0}.", typeof(T));
            }
        }

        /// <summary>
        /// Synchronous: it takes no pause, sets no loading flag and ignores any load already
        /// running.
        /// </summary>
        private void LoadWindowAndInstance<T>(WindowContentType contentType, string prefabName, Action<T> init)
            where T : Component
        {
            GameObject prefab = Loader.Load(contentType, prefabName);
            GameObject newGo = prefab ? Instantiate(prefab) : null;
            InitWindow(prefabName, newGo, init);
        }

        /// <summary>
        /// A request arriving while another load or WaitForDestoy is running is dropped, not
        /// queued. The pause taken here lasts until the load callback runs.
        /// </summary>
        protected void LoadWindowAsyncAndInstance<T>(WindowContentType contentType, string prefabName, Action<T> init)
            where T : Component
        {
            if (_loadCoro != null || _isLoading)
            {
                //forbidden double show (e.g. back button & animation finished)
                //hack for get rid of double window object bug
                return;
            }

            StateController<PauseController>.Instance.PauseBy(this);

            _isLoading = true;
            _loadCoro = StartCoroutine(Loader.LoadAsync(contentType, string.Empty, prefabName, (GameObject prefab) =>
            {
                LoadAsyncAndInstanceCallback(prefabName, prefab, init);
            }));
        }

        /// <summary>
        /// The loading flags are cleared only after InitWindow, so HasWindows stays true while the
        /// window opens.
        /// </summary>
        private void LoadAsyncAndInstanceCallback<T>(string prefabName, GameObject prefab, Action<T> init)
            where T : Component
        {
            StateController<PauseController>.Instance.UnpauseBy(this);

            //instance does not matter if prefab == null
            GameObject newGo = prefab ? Instantiate(prefab) : null;
            InitWindow(prefabName, newGo, init);

            _isLoading = false;
            _loadCoro = null;
        }

        /// <summary>
        /// A null object goes to Loader.OnLoadFailed. An object without a WindowController is only
        /// logged.
        /// </summary>
        private void InitWindow<T>(string prefabName, GameObject prefabGo, Action<T> init)
            where T : Component
        {
            if (prefabGo)
            {
                WindowController controller = prefabGo.GetComponent<WindowController>();

                if (loadingWindow == null && controller && controller.Type == WindowType.LoadingWindow)
                {
                    loadingWindow = controller;
                    DontDestroyOnLoad(controller.gameObject);
                }

                if (controller)
                {
                    OpenWindow(controller, init);
                }
                else
                {
                    Debug.LogFormat("No WindowController on prefab {0}.", prefabGo);
                }
            }
            else
            {
                Loader.OnLoadFailed(prefabName);
            }
        }

        /// <summary>
        /// When init is given, Show is not called here. The callback receives the T component (null
        /// if the object has none) and has to show the window itself.
        /// </summary>
        private void OpenWindow<T>(WindowController window, Action<T> init)
            where T : Component
        {
            // The loading window stays a root object, so it outlives the scene it is shown in.
            SetPosition(window, window == loadingWindow ? null : CurrentUIParent);

            if (init != null)
            {
                var component = window.gameObject.GetComponent<T>();
                init(component);
                return;
            }

            window.Show();
        }

        /// <summary>
        /// A null parent puts the window at the world origin. Otherwise the world position of the
        /// parent's origin, minus this manager's position, is added to anchoredPosition. Example: a
        /// parent origin at (540,960) and the manager at (0,0) shift the window by (540,960).
        /// </summary>
        private void SetPosition(WindowController window, RectTransform parent)
        {
            RectTransform tr = window.CachedTransform;
            tr.SetParent(parent);

            if (tr == null)
            {
                return;
            }

            if (tr.parent == null)
            {
                tr.position = Vector2.zero;
                return;
            }

            Vector3 delta = tr.parent.TransformPoint(Vector2.zero) - transform.position;
            tr.anchoredPosition += (Vector2)delta;
        }

        /// <summary>
        /// Only Resources entries feed the resource cache list.
        /// </summary>
        private void TryAddResourcesPath(WindowContentType type, string identifier)
        {
            if (type == WindowContentType.Resources)
            {
                ResourcePathes.Add(identifier);
            }
        }

        /// <summary>
        /// Dictionary.Add throws if the type is already registered.
        /// </summary>
        private void Add(Type itemType, WindowContentType contentType, string identifier)
        {
            ContentInfo info = new ContentInfo(contentType, identifier);
            TypeInfos.Add(itemType, info);

            TryAddResourcesPath(contentType, identifier);
        }

        /// <summary>
        /// Loader.UseOnlyNames decides which name is stored. For FacebookConflictWindow that is
        /// "UI/FacebookConflictWindow" instead of "Windows/FacebookConflictWindow"; in the other
        /// entries in Init both names are the same.
        /// </summary>
        private void Add<T>(WindowContentType contentType, string prefabName, string resoursesPrefabPath)
            where T : Component
        {
            if (Loader.UseOnlyNames)
            {
                Add(typeof(T), contentType, prefabName);
            }
            else
            {
                Add(typeof(T), contentType, resoursesPrefabPath);
            }
        }

        /// <summary>
        /// Like Add, but keyed by content name in ContentInfos; a duplicate name throws.
        /// </summary>
        private void AddContentPath(WindowContentType contentType, string contentName, string identifier)
        {
            ContentInfo info = new ContentInfo(contentType, identifier);
            ContentInfos.Add(contentName, info);

            TryAddResourcesPath(contentType, identifier);
        }

        /// <summary>
        /// Picks the stored identifier the same way Add&lt;T&gt; does.
        /// </summary>
        private void AddContent(WindowContentType contentType, string prefabName, string resourcesPrefabPath)
        {
            if (Loader.UseOnlyNames)
            {
                AddContentPath(contentType, prefabName, prefabName);
            }
            else
            {
                AddContentPath(contentType, prefabName, resourcesPrefabPath);
            }
        }

        /// <summary>
        /// Plain callback entries have a null WindowType and so never match a window type.
        /// </summary>
        private bool IsTypeEnqueued(Type type)
        {
            WindowController curWindow = CurrentWindow;
            if (curWindow != null && curWindow.GetType() == type)
            {
                return true;
            }

            foreach (var item in _queue)
            {
                if (item.WindowType == type)
                {
                    return true;
                }
            }

            return false;
        }

        private void ClearQueue()
        {
            _queue.Clear();
        }

        /// <summary>
        /// One queue entry; WindowType is null for plain callbacks.
        /// </summary>
        private class WindowAction
        {
            public Type WindowType;
            public Action Callback;

            public WindowAction(Type windowType, Action callback)
            {
                WindowType = windowType;
                Callback = callback;
            }
        }

        /// <summary>
        /// A type already current or queued is not queued twice. When nothing is pending the window
        /// is shown directly instead.
        /// </summary>
        private void EnqueueWindowDirect<T>(Action<T> init, bool immediate = false)
            where T : Component
        {
            if (!HasWindows)
            {
                ShowWindowDirect(init, immediate);
                return;
            }

            if (IsTypeEnqueued(typeof(T)))
            {
                return;
            }

            WindowAction action = new WindowAction(typeof(T), () =>
            {
                ShowWindowDirect(init, immediate);
            });
            _queue.Enqueue(action);

            EventManager.Fire(new Window_WindowEnqueued(typeof(T)));
        }

        /// <summary>
        /// Shares _loadCoro with async loads, so the callback is dropped while either kind of
        /// coroutine is running.
        /// </summary>
        private void WaitForDestoy(Action callback)
        {
            if (_loadCoro != null)
            {
                return;
            }

            _loadCoro = StartCoroutine(WaitForDestoyCoro(callback));
        }

        /// <summary>
        /// Resumes at the end of the next frame, then frees _loadCoro before invoking the callback.
        /// </summary>
        private IEnumerator WaitForDestoyCoro(Action callback)
        {
            yield return null;
            yield return new WaitForEndOfFrame();

            _loadCoro = null;
            callback();
        }

        private void EnqueueCallbackDirect(Action callback)
        {
            WindowAction action = new WindowAction(null, callback);
            _queue.Enqueue(action);

            EventManager.Fire(new Window_ActionEnqueued());
        }

        /// <summary>
        /// Where a window or content item comes from and how the loader names it.
        /// </summary>
        private class ContentInfo
        {
            public WindowContentType Type;
            public string Identifier;

            public ContentInfo(WindowContentType type, string identifier)
            {
                Type = type;
                Identifier = identifier;
            }
        }

        /// <summary>
        /// Returns null for an unknown name.
        /// </summary>
        private ContentInfo GetContentInfo(string contentName)
        {
            ContentInfo info;
            if (ContentInfos.TryGetValue(contentName, out info))
            {
                return info;
            }

            return null;
        }

        /// <summary>
        /// Example: identifier "Windows/Map" and param "2" give "Windows/Map_2".
        /// </summary>
        private string GetContentPath(ContentInfo info, string param)
        {
            return string.Format("{0}_{1}", info.Identifier, param);
        }

        /// <summary>
        /// These loads do not use _loadCoro or the pause, so several can run at once alongside a
        /// window load.
        /// </summary>
        private void LoadContentDirect(string contentName, string param, string cityName, Action<GameObject> callback)
        {
            ContentInfo info = GetContentInfo(contentName);
            if (info != null)
            {
                string path = GetContentPath(info, param);

                StartCoroutine(Loader.LoadAsync(info.Type, cityName, path, callback));
            }
            else
            {
                Debug.LogFormat("WindowManager. Can't load content for '{0}'", contentName);
            }
        }

        #region INIT

        /// <summary>
        /// The loader is created once and shared. Registration runs only for the first manager, but
        /// OnInitComplete runs for every one.
        /// </summary>
        private void Init()
        {
            Loader = Loader != null ? Loader : WindowContentLoader.CreateInstance();

            if (PathesInited)
            {
                OnInitComplete();
                return;
            }

            // The only Resources entry, so it is the one path collected in ResourcePathes.
            Add<WindowBackground>(WindowContentType.Resources, "Windows/BlackScreen", "Windows/BlackScreen");

            Add<AdditionalWindow>(WindowContentType.Common, "Windows/AdditionalWindow", "Windows/AdditionalWindow");
            Add<ChestWindow>(WindowContentType.Common, "Windows/ChestWindow", "Windows/ChestWindow");
            Add<FacebookConflictWindow>(WindowContentType.Common, "UI/FacebookConflictWindow", "Windows/FacebookConflictWindow");
            Add<RetryLevelWindow>(WindowContentType.Common, "Windows/RetryLevelWindow", "Windows/RetryLevelWindow");
            Add<PauseWindow>(WindowContentType.Common, "Windows/PauseWindow", "Windows/PauseWindow");
            Add<PlayWindow>(WindowContentType.Common, "Windows/PlayWindow", "Windows/PlayWindow");
            Add<SettingsWindow>(WindowContentType.Common, "Windows/SettingsWindow", "Windows/SettingsWindow");
            Add<ShopWindow>(WindowContentType.Common, "Windows/ShopWindow", "Windows/ShopWindow");
            Add<WinWindow>(WindowContentType.Common, "Windows/WinWindow", "Windows/WinWindow");
            Add<LastLevelWindow>(WindowContentType.Common, "Windows/LastLevelWindow", "Windows/LastLevelWindow");
            Add<LevelFailedWindow>(WindowContentType.Common, "Windows/LevelFailedWindow", "Windows/LevelFailedWindow");
            Add<LevelExitWindow>(WindowContentType.Common, "Windows/LevelExitWindow", "Windows/LevelExitWindow");
            Add<FacebookSuccessSyncWindow>(WindowContentType.Common, "Windows/FacebookSuccessSyncWindow", "Windows/FacebookSuccessSyncWindow");
            Add<NewUpdateWindow>(WindowContentType.Common, "Windows/NewUpdateWindow", "Windows/NewUpdateWindow");
            Add<EnterNameWindow>(WindowContentType.Common, "Windows/EnterNameWindow", "Windows/EnterNameWindow");
            Add<LoadingWindow>(WindowContentType.Common, "Windows/LoadingWindow", "Windows/LoadingWindow");

            PathesInited = true;

            OnInitComplete();
        }

        /// <summary>
        /// Hands the collected Resources paths to the loader on every manager creation.
        /// </summary>
        private void OnInitComplete()
        {
            Loader.TryFillResourcesCache(ResourcePathes);
        }

        #endregion

        #region PRELOAD

        /// <summary>
        /// Not guarded; each call starts a new routine.
        /// </summary>
        public void Preload()
        {
            StartPreload(PreloadWindows);
        }

        /// <summary>
        /// Copying into the static list keeps PreloadWindows itself from being consumed. A second
        /// call while a preload is running clears the list the first routine is still walking.
        /// </summary>
        private void StartPreload(List<Type> windows)
        {
            _tempWindows.Clear();
            _tempWindows.AddRange(windows);

            StartCoroutine(PreloadRoutine(_tempWindows));
        }

        /// <summary>
        /// Handles one type per nested call, waiting for each load before starting the next. A type
        /// with no TypeInfos entry is removed without loading.
        /// </summary>
        private IEnumerator PreloadRoutine(List<Type> windows)
        {
            if (windows.Count > 0)
            {
                Type windowType = windows[0];
                ContentInfo info;
                if (TypeInfos.TryGetValue(windowType, out info))
                {
                    yield return Loader.LoadAsync(info.Type, string.Empty, info.Identifier, (GameObject prefab) =>
                    {
                        OnCacheLoaded(windowType, prefab);
                    });
                }
                // Removes the first occurrence, which is the entry just handled.
                windows.Remove(windowType);
                yield return PreloadRoutine(windows);
            }
        }

        /// <summary>
        /// Keep-alive types are instantiated now and parked inactive. Other types store the prefab
        /// as it is, even a null one, which TryLoadFromPrefabCache later removes.
        /// </summary>
        private void OnCacheLoaded(Type type, GameObject prefab)
        {
            if (KeepAliveWindows.Contains(type))
            {
                if (prefab)
                {
                    GameObject newGo = GameObject.Instantiate(prefab);
                    if (newGo)
                    {
                        WindowController controller = newGo.GetComponent<WindowController>();
                        if (controller)
                        {
                            AddToInstanceCache(type, controller);
                        }
                    }
                }
            }
            else
            {
                AddToPrefabCache(type, prefab);
            }
        }

        /// <summary>
        /// The first prefab stored for a type wins; later ones are only logged.
        /// </summary>
        private void AddToPrefabCache(Type type, GameObject prefab)
        {
            if (!_prefabCache.ContainsKey(type))
            {
                Debug.LogFormat("AddToPrefabCache: Saved to cache: {0} => {1}", type, prefab ? prefab.name : "null");
                _prefabCache.Add(type, prefab);
            }
            else
            {
                Debug.LogFormat("AddToPrefabCache: Already in cache: {0} => {1}", type, prefab ? prefab.name : "null");
            }
        }

        /// <summary>
        /// Deactivating the instance hides it and keeps it invisible to FindObjectOfType until
        /// TryLoadFromInstanceCache reactivates it.
        /// </summary>
        private void AddToInstanceCache(Type type, WindowController instance)
        {
            if (!_instanceCache.ContainsKey(type))
            {
                Debug.LogFormat("AddToInstanceCache: Saved to cache: {0} => {1}", type, instance ? instance.name : "null");
                instance.SetActive(false);
                _instanceCache.Add(type, instance);
            }
            else
            {
                Debug.LogFormat("AddToInstanceCache: Already in cache: {0} => {1}", type, instance ? instance.name : "null");
            }
        }
        #endregion

        /// <summary>
        /// Looks only at the stack, unlike HasWindows, which also counts queued and loading work.
        /// </summary>
        public bool SomeWindowsAreOpen()
        {
            return _windows.Count > 0;
        }
        /// <summary>
        /// Working copy consumed by PreloadRoutine.
        /// </summary>
        private static List<Type> _tempWindows = new List<Type>();
    }
}
