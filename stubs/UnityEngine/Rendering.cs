// Stand-ins for Unity's renderers, Camera and ParticleSystem (Unity is a host program and is not
// rebuilt). Nothing is drawn: renderers keep what the game sets on them. The game's cameras are
// orthographic; a camera maps between world and viewport through its transform, orthographicSize and
// aspect (there is no screen: 16:9 unless set).
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        MaterialPropertyBlock _block;

        public Material sharedMaterial;

        public void GetPropertyBlock(MaterialPropertyBlock properties) => properties.CopyFrom(_block);

        public void SetPropertyBlock(MaterialPropertyBlock properties) => (_block ??= new MaterialPropertyBlock()).CopyFrom(properties);
    }

    public enum SpriteDrawMode { Simple, Sliced, Tiled }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public SpriteDrawMode drawMode;
        public Vector2 size;
    }

    public class SpriteMask : Renderer
    {
        public float alphaCutoff;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float aspect = 16f / 9f;

        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.gameObject.tag == "MainCamera");

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = 2f * orthographicSize;
            return new Vector3(p.x / (h * aspect) + 0.5f, p.y / h + 0.5f, p.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = 2f * orthographicSize;
            return transform.position + transform.rotation * new Vector3((position.x - 0.5f) * h * aspect, (position.y - 0.5f) * h, position.z);
        }
    }

    public class ParticleSystem : Component
    {
        // Particles are only drawn.
        public void Play(bool withChildren = true) { }
    }
}
