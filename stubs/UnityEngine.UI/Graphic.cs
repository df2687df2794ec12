// Stand-in for Unity UI's Graphic and Image: plain data holders; nothing is drawn.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public Material material;

        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Filled }

        public Sprite sprite;
        public Type type;
        [SerializeField] float _fillAmount = 1f;

        public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }

        public void SetNativeSize()
        {
            // Copies the sprite's rect size as is, while Unity divides it by the ratio of sprite
            // to canvas pixels per unit.
            if (sprite) rectTransform.sizeDelta = sprite.rect.size;
        }
    }
}
