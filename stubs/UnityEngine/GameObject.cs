// Stand-in for Unity's GameObject (Unity is a host program and is not rebuilt): components, activation
// with OnEnable/OnDisable, the hierarchy lookups and the scene an object lives in.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        bool _activeSelf = true;
        bool _activeInHierarchy;
        bool _registered;
        internal SceneData sceneData;

        /// <summary>
        /// Any string is stored as the tag here. Unity throws a UnityException when the tag is not
        /// defined in its tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored as the layer here. Unity accepts only 0 to 31 and reports an error for
        /// any other value.
        /// </summary>
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false, true) { }

        /// <summary>A RectTransform among the components makes a UI object, as in Unity.</summary>
        public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)), true)
        {
            foreach (var t in components) if (t != typeof(RectTransform)) AddComponent(t);
        }

        internal GameObject(string name, bool rect, bool register)
        {
            this.name = name;
            Attach(rect ? new RectTransform() : new Transform());
            if (register)
            {
                Register();
                UpdateActivation();
            }
        }

        internal void Register()
        {
            if (_registered) return;
            _registered = true;
            foreach (var t in transform.GetComponentsInChildren<Transform>(true))
            {
                if (!All.Contains(t.gameObject)) All.Add(t.gameObject);
                t.gameObject._registered = true;
            }
            if (transform.parent == null) MoveToScene(SceneManager.activeSceneData);
        }

        public Transform transform => (Transform)components[0];

        public GameObject gameObject => this;

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy => _activeInHierarchy;

        internal void MoveToScene(SceneData scene)
        {
            sceneData?.roots.Remove(this);
            sceneData = scene;
            if (scene != null && !scene.roots.Contains(this)) scene.roots.Add(this);
        }

        internal void SetActiveSilently(bool value) => _activeSelf = value;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            UpdateActivation();
        }

        // Recomputes activeInHierarchy below this object, then sends Awake/OnEnable/OnDisable as Unity does
        // (so an Awake sees its children active), skipping each component whose object a message before it
        // changed back (an Awake that deactivates its object holds the later components' Awake).
        internal void UpdateActivation()
        {
            var changed = new List<GameObject>();
            Recompute(changed);
            bool now = _activeInHierarchy;
            foreach (var go in changed)
                foreach (var c in go.components.ToArray())
                {
                    if (go.destroyed || go._activeInHierarchy != now) break;
                    if (c is Behaviour b && !b.destroyed)
                    {
                        if (now) b.OnActivated();
                        else b.OnDisabled(true);
                    }
                }
        }

        void Recompute(List<GameObject> changed)
        {
            if (!_registered || destroyed) return;
            var parent = transform.parent;
            bool now = _activeSelf && (parent == null || parent.gameObject._activeInHierarchy);
            if (now != _activeInHierarchy)
            {
                _activeInHierarchy = now;
                changed.Add(this);
            }
            foreach (var child in transform.children.ToArray()) child.gameObject.Recompute(changed);
        }

        internal void Attach(Component c)
        {
            c.gameObjectRef = this;
            components.Add(c);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.type) == null) AddComponent(req.type);
            var c = (Component)New(type);
            Attach(c);
            if (_activeInHierarchy && c is Behaviour b) b.OnActivated();
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);

        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var found = new List<Component>();
            Collect(this, type, includeInactive, found);
            return found.ToArray();
        }

        static void Collect(GameObject go, Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.components.Where(c => type.IsInstanceOfType(c) && !c.destroyed));
            foreach (var child in go.transform.children) Collect(child.gameObject, type, includeInactive, found);
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.GetComponents<T>());
            return found.ToArray();
        }

        // ---- lookup ----

        /// <summary>Finds an active object by name, or by a path of names separated by '/'.</summary>
        public static GameObject Find(string name)
        {
            var parts = name.Trim('/').Split('/');
            foreach (var go in All.ToArray())
            {
                if (!go || !go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                var t = go.transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.parent;
                    ok = t != null && t.name == parts[i];
                }
                if (ok && (!name.StartsWith("/") || t.parent == null)) return go;
            }
            return null;
        }

        // ---- destruction ----

        internal void DestroyNow()
        {
            if (destroyed) return;
            foreach (var child in transform.children.ToArray()) child.gameObject.DestroyNow();
            if (_activeInHierarchy)
                foreach (var c in components.ToArray())
                    if (c is Behaviour b && !b.destroyed) b.OnDisabled(true);
            foreach (var c in components.ToArray()) c.DestroyComponent();
            transform.SetParentSilently(null);
            MoveToScene(null);
            All.Remove(this);
            destroyed = true;
        }
    }
}
