// Stand-in for TextMeshPro's TMP_Text: a data holder for the text and its look; nothing is drawn.
namespace TMPro
{
    public enum TextAlignmentOptions { Left, Center }

    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
        public TextAlignmentOptions alignment;
    }
}
