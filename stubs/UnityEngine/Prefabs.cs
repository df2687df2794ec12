// Stand-in for Unity's prefab and asset loading (Unity is a host program and is not rebuilt; prefabs and
// assets are editor data). Resources.Load reads a GameObject prefab from Resources/<path>.prefab and a
// ScriptableObject from Resources/<path>.asset, each a plain XML description:
//   <GameObject name="Window" rect="true" active="true" position="0,0,0" scale="1,1,1" tag="..">
//     <Component type="SettingsWindow" enabled="true">     (a type's full or short name)
//       <speed>2.5</speed>                                  (a serialized field by name: value as text)
//       <title ref="Panel/Title"/>                          (an object of this file by path; "" is the root)
//       <icon art="Sprites/Coin"/>                          (art: a blank placeholder named by its path)
//       <names><item>a</item><item>b</item></names>         (a list or array)
//       <onClick><call target="Panel" type="SettingsWindow" method="OnClose"/></onClick>  (a UnityEvent)
//     </Component>
//     <GameObject name="Panel"> ... </GameObject>
//   </GameObject>
// A ref or call target to a missing path throws. An asset is <Asset type="BoosterAssetBase"> with fields
// as above but no ref or call target (it has no objects). Nested serializable classes take their fields
// as child elements. Vectors, rects and colours are comma-separated numbers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Prefabs
    {
        static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        internal static void ClearCache() => _cache.Clear();

        internal static Object Load(string path, Type type)
        {
            var loaded = LoadCached(path, type);
            return type.IsSubclassOf(typeof(Component)) && loaded is GameObject go ? go.GetComponent(type) : loaded;
        }

        static Object LoadCached(string path, Type type)
        {
            if (_cache.TryGetValue(path, out var cached)) return cached;
            string file = null;
            if (type.IsAssignableFrom(typeof(GameObject)) || type.IsSubclassOf(typeof(Component)))
                file = Path.Combine(Resources.Root, path + ".prefab");
            if ((file == null || !File.Exists(file)) && (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object)))
                file = Path.Combine(Resources.Root, path + ".asset");
            if (file == null || !File.Exists(file)) return null;
            var doc = new XmlDocument();
            doc.Load(file);
            var root = doc.DocumentElement;
            var refs = new List<Action>();
            Object result;
            if (root.Name == "Asset")
            {
                var asset = (ScriptableObject)Object.New(FindType(root.GetAttribute("type")));
                asset.name = Path.GetFileName(path);
                SetFields(asset, root, null, refs);
                result = asset;
            }
            else result = Build(root, null, refs);
            foreach (var r in refs) r();
            return _cache[path] = result;
        }

        static GameObject Build(XmlElement e, GameObject parent, List<Action> refs)
        {
            var go = new GameObject(e.GetAttribute("name"), e.GetAttribute("rect") == "true", false);
            go.SetActiveSilently(e.GetAttribute("active") != "false");
            if (e.HasAttribute("tag")) go.tag = e.GetAttribute("tag");
            if (e.HasAttribute("position")) go.transform.localPosition = (Vector3)Parse(typeof(Vector3), e.GetAttribute("position"));
            if (e.HasAttribute("scale")) go.transform.localScale = (Vector3)Parse(typeof(Vector3), e.GetAttribute("scale"));
            if (parent != null) go.transform.SetParentSilently(parent.transform);
            var root = parent == null ? go : parent.transform.root.gameObject;
            foreach (var c in e.ChildNodes.OfType<XmlElement>().Where(c => c.Name == "Component"))
            {
                var type = FindType(c.GetAttribute("type"));
                var comp = type == typeof(Transform) || type == typeof(RectTransform) ? go.transform : (Component)Object.New(type);
                if (comp != go.transform) go.Attach(comp);
                if (comp is Behaviour b && c.HasAttribute("enabled")) b.SetEnabledSilently(c.GetAttribute("enabled") != "false");
                SetFields(comp, c, root, refs);
            }
            foreach (var c in e.ChildNodes.OfType<XmlElement>().Where(c => c.Name == "GameObject")) Build(c, go, refs);
            return go;
        }

        static void SetFields(object target, XmlElement e, GameObject root, List<Action> refs)
        {
            var fields = Object.SerializedFields(target.GetType());
            foreach (var child in e.ChildNodes.OfType<XmlElement>())
            {
                // An element that names no serialized field throws MissingFieldException, unlike
                // Unity, which skips serialized data that matches no field of the class.
                var f = fields.FirstOrDefault(x => x.Name == child.Name)
                        ?? throw new MissingFieldException(target.GetType().Name, child.Name);
                var value = Value(f.FieldType, child, root, refs, v => f.SetValue(target, v));
                if (value != Deferred) f.SetValue(target, value);
            }
        }

        static readonly object Deferred = new object();

        static object Value(Type type, XmlElement e, GameObject root, List<Action> refs, Action<object> setLater)
        {
            if (e.HasAttribute("ref"))
            {
                var path = e.GetAttribute("ref");
                var component = e.HasAttribute("type") ? FindType(e.GetAttribute("type")) : type;
                refs.Add(() =>
                {
                    var t = Resolve(root, path);
                    setLater(component == typeof(GameObject) || component == typeof(Object) ? t.gameObject
                        : component == typeof(Transform) ? t : (object)t.GetComponent(component));
                });
                return Deferred;
            }
            if (e.HasAttribute("art"))
            {
                var art = (Object)Activator.CreateInstance(type, true);
                art.name = e.GetAttribute("art");
                return art;
            }
            if (typeof(UnityEventBase).IsAssignableFrom(type))
            {
                var ev = (UnityEventBase)Activator.CreateInstance(type, true);
                foreach (var call in e.ChildNodes.OfType<XmlElement>())
                {
                    // A call here keeps only its method name and target, with no argument, whereas
                    // Unity's persistent calls can also store a fixed argument to pass to the
                    // method.
                    var pc = new PersistentCall { methodName = call.GetAttribute("method") };
                    ev.persistentCalls.Add(pc);
                    var path = call.GetAttribute("target");
                    var ctype = FindType(call.GetAttribute("type"));
                    refs.Add(() => pc.target = Resolve(root, path).GetComponent(ctype));
                }
                return ev;
            }
            var element = type.IsArray ? type.GetElementType()
                : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (element != null)
            {
                var items = e.ChildNodes.OfType<XmlElement>().ToList();
                var list = type.IsArray ? (IList)Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++)
                {
                    int index = i;
                    if (!type.IsArray) list.Add(element.IsValueType ? Activator.CreateInstance(element) : null);
                    var v = Value(element, items[i], root, refs, x => list[index] = x);
                    if (v != Deferred) list[index] = v;
                }
                return list;
            }
            if (e.HasChildNodes && e.FirstChild is XmlElement)
            {
                var obj = Object.New(type);
                SetFields(obj, e, root, refs);
                return obj;
            }
            return Parse(type, e.HasAttribute("value") ? e.GetAttribute("value") : e.InnerText);
        }

        // The object at a path inside the prefab ("" is its root); an asset has no hierarchy to refer into.
        static Transform Resolve(GameObject root, string path)
        {
            if (root == null) throw new ArgumentException("An asset has no objects to refer to: ref or target \"" + path + "\"");
            return (path == "" ? root.transform : root.transform.Find(path))
                ?? throw new ArgumentException("No object at " + path + " in " + root.name);
        }

        static object Parse(Type type, string text)
        {
            float[] Floats() => text.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text);
            if (type == typeof(Vector2)) { var v = Floats(); return new Vector2(v[0], v[1]); }
            if (type == typeof(Vector3)) { var v = Floats(); return new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0f); }
            if (type == typeof(Color)) { var v = Floats(); return new Color(v[0], v[1], v[2], v.Length > 3 ? v[3] : 1f); }
            if (type == typeof(Rect)) { var v = Floats(); return new Rect(v[0], v[1], v[2], v[3]); }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        internal static Type FindType(string name)
        {
            if (_types.TryGetValue(name, out var t)) return t;
            var found = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
            {
                try { return a.GetTypes(); } catch (ReflectionTypeLoadException ex) { return ex.Types.Where(x => x != null); }
            }).Where(x => x.FullName == name || x.Name == name).ToList();
            if (found.Count != 1) throw new TypeLoadException(found.Count == 0 ? "No type " + name : "Ambiguous type " + name);
            return _types[name] = found[0];
        }
    }
}
