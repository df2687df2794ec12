// Stand-in for Unity's Resources, TextAsset and ScriptableObject (Unity is a host program and is not
// rebuilt). Resources.Load reads the game's data from the Resources folder beside the program: a
// TextAsset from <path>.xml or .txt, a prefab or asset as Prefabs.cs says. A missing resource
// gives null, as in Unity.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>The folder that plays the part of the game's Resources folders.</summary>
        internal static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (var ext in new[] { ".xml", ".txt" })
                {
                    var file = Path.Combine(Root, path + ext);
                    if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
                }
            }
            return Prefabs.Load(path, type);
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;

        public string text { get; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)New(type);
            MonoBehaviour.FindMessage(type, "Awake")?.Invoke(so, null);
            MonoBehaviour.FindMessage(type, "OnEnable")?.Invoke(so, null);
            return so;
        }
    }
}
