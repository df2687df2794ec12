using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EvbeRo.UI
{
    /// <summary>
    /// The dimming backdrop under windows; a tap on it asks the manager to hide the top window.
    /// </summary>
    public class WindowBackground : MonoBehaviour, IPointerClickHandler
    {
        public Canvas OverrideCanvas;

        private WindowManager _manager;
        private RectTransform _transform;

        public RectTransform CachedTransform
        {
            get { return _transform; }
        }

        public void Init(WindowManager manager)
        {
            _manager = manager;
            _transform = GetComponent<RectTransform>();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            _manager.TryToHideByBackgroundClick();
        }

        public void Show(bool force)
        {
            throw new NotImplementedException();
        }

        public void Hide(bool force)
        {
            throw new NotImplementedException();
        }

        public void Resetup()
        {
            throw new NotImplementedException();
        }
    }
}
