// Stand-in for Unity's UnityEngine.Object (Unity is a host program and is not rebuilt): names, Unity's
// null semantics (a destroyed object == null and is false as a bool), Instantiate, Destroy,
// DontDestroyOnLoad and FindObjectOfType(s), written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId;
        readonly int _id = ++_nextId;
        string _name = "";
        internal bool destroyed;

        /// <summary>
        /// Here name can still be read and written after the object is destroyed. Unity throws a
        /// MissingReferenceException when name is used on a destroyed object.
        /// </summary>
        public virtual string name { get => _name; set => _name = value; }

        internal virtual bool IsAlive => !destroyed;

        static bool Alive(Object o) => !ReferenceEquals(o, null) && o.IsAlive;

        public static implicit operator bool(Object o) => Alive(o);

        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, null) && ReferenceEquals(b, null)) return true;
            if (ReferenceEquals(b, null)) return !a.IsAlive;
            if (ReferenceEquals(a, null)) return !b.IsAlive;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && !IsAlive;

        public override int GetHashCode() => _id;

        public override string ToString() => name + " (" + GetType().FullName + ")";

        // ---- Destroy ----

        public static void Destroy(Object obj)
        {
            if (obj) Engine.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go) go.DestroyNow();
            else if (obj is Component c) c.DestroyNow();
            else obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (!go) return;
            // Here the root of any object's hierarchy is moved without a message. Unity logs a
            // warning when the target is not a root GameObject or a component on one.
            go.transform.root.gameObject.MoveToScene(SceneManagement.SceneManager.dontDestroyScene);
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in GameObject.All)
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }

        // ---- Instantiate ----

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Instantiate(original, position, rotation, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            // Here the clone's Awake and OnEnable run inside Clone, before the position and
            // rotation below are set. Unity applies position and rotation first, so its Awake
            // already sees them.
            var clone = (T)Clone(original, parent);
            var t = (clone as GameObject)?.transform ?? (clone as Component)?.transform;
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return clone;
        }

        static Object Clone(Object original, Transform parent)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)CreateLike(so);
                map[so] = copy;
                CopySerializedFields(so, copy, map);
                copy.name = so.name + "(Clone)";
                return copy;
            }
            var sourceGo = original as GameObject ?? ((Component)original).gameObject;
            var clones = new List<(GameObject src, GameObject dst)>();
            var root = CloneHierarchy(sourceGo, map, clones);
            root.name = sourceGo.name + "(Clone)";
            foreach (var (src, dst) in clones)
                for (int i = 0; i < src.components.Count; i++)
                    CopySerializedFields(src.components[i], dst.components[i], map);
            root.transform.localPosition = sourceGo.transform.localPosition;
            root.transform.localRotation = sourceGo.transform.localRotation;
            root.transform.localScale = sourceGo.transform.localScale;
            if (parent != null) root.transform.SetParent(parent, false);
            root.Register();
            root.UpdateActivation();
            return map[original];
        }

        static GameObject CloneHierarchy(GameObject src, Dictionary<Object, Object> map, List<(GameObject, GameObject)> clones)
        {
            var dst = new GameObject(src.name, src.transform is RectTransform, false);
            dst.SetActiveSilently(src.activeSelf);
            dst.tag = src.tag;
            dst.layer = src.layer;
            map[src] = dst;
            map[src.transform] = dst.transform;
            clones.Add((src, dst));
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var copy = (Component)CreateLike(c);
                map[c] = copy;
                dst.Attach(copy);
            }
            foreach (var child in src.transform.children)
            {
                var childCopy = CloneHierarchy(child.gameObject, map, clones);
                childCopy.transform.SetParentSilently(dst.transform);
                childCopy.transform.localPosition = child.localPosition;
                childCopy.transform.localRotation = child.localRotation;
                childCopy.transform.localScale = child.localScale;
            }
            return dst;
        }

        internal static object CreateLike(object o) => New(o.GetType());

        // A new object as Unity's serializer makes it: no serialized array, list or serializable
        // class of its is left null.
        internal static object New(Type type, int depth = 0)
        {
            var o = Activator.CreateInstance(type, true);
            if (depth > 7) return o;
            foreach (var f in SerializedFields(type))
            {
                var t = f.FieldType;
                if (f.GetValue(o) != null || typeof(Object).IsAssignableFrom(t)) continue;
                if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(t));
                else if (t.IsClass && t.IsSerializable && !t.IsAbstract && t.Assembly != typeof(object).Assembly
                         && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    f.SetValue(o, New(t, depth + 1));
            }
            return o;
        }

        // Unity copies serialized fields only: public ones that are not [NonSerialized] and
        // [SerializeField] ones, of serializable types; references into the cloned hierarchy point at
        // the clone.
        internal static void CopySerializedFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                if (TryCloneValue(f.GetValue(src), f.FieldType, map, depth, out var value))
                    f.SetValue(dst, value);
            }
            if (src is Behaviour b) ((Behaviour)dst).SetEnabledSilently(b.enabled);
            if (src is Object so && !(so is Component)) ((Object)dst).name = so.name;
        }

        static readonly Dictionary<Type, FieldInfo[]> _fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (_fieldCache.TryGetValue(type, out var cached)) return cached;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour)
                 && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) list.Add(f);
                }
            }
            return _fieldCache[type] = list.ToArray();
        }

        static bool TryCloneValue(object value, Type declared, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = value;
            // Here a null field stays null in the clone. Unity's serializer turns a null array or
            // List into an empty one, and a null serializable class field into a new instance.
            if (value == null) return true;
            if (value is Object o)
            {
                result = map.TryGetValue(o, out var mapped) ? mapped : o;
                return true;
            }
            var type = value.GetType();
            // Here any struct is copied as it stands. Unity copies a custom struct field only when
            // its type is marked [Serializable], and leaves other struct fields at their default.
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType) return true;
            if (depth > 10) return false;
            if (value is Array arr)
            {
                var copy = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                    if (TryCloneValue(arr.GetValue(i), type.GetElementType(), map, depth + 1, out var item)) copy.SetValue(item, i);
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                    copy.Add(TryCloneValue(item, type.GetGenericArguments()[0], map, depth + 1, out var c) ? c : null);
                result = copy;
                return true;
            }
            if (type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type) && !(value is IDictionary))
            {
                var copy = CreateLike(value);
                CopySerializedFields(value, copy, map, depth + 1);
                result = copy;
                return true;
            }
            return false;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
}
