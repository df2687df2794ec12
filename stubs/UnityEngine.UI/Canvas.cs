// Stand-in for Unity's Canvas and CanvasGroup (Unity is a host program and is not rebuilt): plain data
// holders; nothing is drawn.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public bool overrideSorting;
        public int sortingOrder;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
    }
}
