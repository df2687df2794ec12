// Stand-in for Unity's EventSystems pointer events: the click handler interface; a click is whoever
// plays the user (host, test) calling OnPointerClick.
namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
