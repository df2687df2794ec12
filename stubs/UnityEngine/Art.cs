// Stand-ins for Unity's art objects (Unity is a host program and is not rebuilt): art is a blank
// placeholder named by its path; what the game reads of it is plain data.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Font : Object { }

    public class Texture : Object { }

    public class Texture2D : Texture { }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
        public Rect rect { get; internal set; }
        public float pixelsPerUnit { get; internal set; } = 100f;
        // A blank sprite covers its whole texture.
        public Vector2[] uv { get; internal set; } = { new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f), new Vector2(0f, 0f) };
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        public Color color { get; set; } = Color.white;

        public Material() { }

        /// <summary>A copy of source (its name, colour and floats), as Unity's new Material(source).</summary>
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            foreach (var kv in source._floats) _floats[kv.Key] = kv.Value;
        }

        public void SetFloat(string name, float value) => _floats[name] = value;
    }

    public class MaterialPropertyBlock
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void SetTexture(string name, Texture value) => _values[name] = value;

        public void SetVector(string name, Vector4 value) => _values[name] = value;

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            _values.Clear();
            if (other != null) foreach (var kv in other._values) _values[kv.Key] = kv.Value;
        }
    }
}
