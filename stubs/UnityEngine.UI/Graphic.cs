// Stand-in for Unity UI's Graphic and Image: plain data holders; nothing is drawn.
using System;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Filled }

        public Sprite sprite;
        public Type type;
        [SerializeField] float _fillAmount = 1f;

        public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }

        // Sizes the rect to the sprite's pixel size, which needs Sprite.rect from the engine stand-in.
        public void SetNativeSize() => throw new NotImplementedException();
    }
}
