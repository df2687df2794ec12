using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EvbeRo.UI
{
    /// <summary>
    /// The dimming backdrop under windows; a tap on it asks the manager to hide the top window.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class WindowBackground : MonoBehaviour, IPointerClickHandler
    {
        public Canvas OverrideCanvas;

        private WindowManager _manager;
        private RectTransform _transform;
        private CanvasGroup _canvasGroup;
        private Sequence _seq;
        private float _fadeTime = 0.125f;

        public RectTransform CachedTransform
        {
            get { return _transform; }
        }

        public void Init(WindowManager manager)
        {
            _manager = manager;
            _transform = GetComponent<RectTransform>();
            _canvasGroup = GetComponent<CanvasGroup>();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            _manager.TryToHideByBackgroundClick();
        }

        /// <summary>
        /// Fades in, or appears at once when forced.
        /// </summary>
        public void Show(bool force)
        {
            _seq.Kill();
            gameObject.SetActive(true);
            if (force)
            {
                _canvasGroup.alpha = 1f;
                return;
            }
            _seq = DOTween.Sequence();
            _seq.Append(_canvasGroup.DOFade(1f, _fadeTime));
        }

        /// <summary>
        /// Fades out and deactivates, or deactivates at once when forced.
        /// </summary>
        public void Hide(bool force)
        {
            _seq.Kill();
            if (force)
            {
                gameObject.SetActive(false);
                return;
            }
            _seq = DOTween.Sequence();
            _seq.Append(_canvasGroup.DOFade(0f, _fadeTime));
            _seq.AppendCallback(() => gameObject.SetActive(false));
        }

        /// <summary>
        /// Puts the backdrop away at once when no open window needs it.
        /// </summary>
        public void Resetup()
        {
            Hide(true);
        }
    }
}
