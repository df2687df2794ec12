// SKELETON (issue 3 in progress)
namespace UnityEngine
{
    public class Canvas : Behaviour { }
    public class CanvasGroup : Behaviour { }
}
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour { }
    public class Image : Graphic { }
    public class Selectable : MonoBehaviour { }
    public class Button : Selectable { }
    public class Toggle : Selectable { }
}
namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public class UnityEvent { }
    public class UnityEvent<T0> { }
    public class UnityEvent<T0, T1> { }
    public class UnityEvent<T0, T1, T2> { }
}
namespace UnityEngine.EventSystems
{
    public class PointerEventData { }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
}
namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic { }
    public class TMP_InputField : UnityEngine.UI.Selectable { }
}
namespace DG.Tweening
{
    public class Tween { }
    public class Tweener : Tween { }
    public sealed class Sequence : Tween { }
    public static class DOTween { }
}
namespace DG.Tweening.Plugins { }
