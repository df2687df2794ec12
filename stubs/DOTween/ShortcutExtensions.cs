// Stand-in for DOTween's shortcuts (DG.Tweening): the DO... methods that tween one value of a UI or
// engine object to an end value, on the types the game uses them on.
using DG.Tweening.Plugins;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Only the two modes the game uses exist here; DOTween's RotateMode also has WorldAxisAdd and
    /// LocalAxisAdd.
    /// </summary>
    public enum RotateMode { Fast, FastBeyond360 }

    /// <summary>
    /// DOTween also offers Linear and CubicBezier paths; only CatmullRom is defined here.
    /// </summary>
    public enum PathType { CatmullRom }

    /// <summary>
    /// DOTween's other modes, Ignore, TopDown2D and Sidescroller2D, are left out.
    /// </summary>
    public enum PathMode { Full3D }

    public static class ShortcutExtensions
    {
        static float L(float a, float b, float p) => a + (b - a) * p;

        public static Tweener DOFade(this CanvasGroup g, float end, float duration) =>
            new Tweener(g, duration, () =>
            {
                var a = g.alpha;
                return p => g.alpha = L(a, end, p);
            });

        public static Tweener DOFade(this Image i, float end, float duration) =>
            new Tweener(i, duration, () =>
            {
                var a = i.color.a;
                return p => i.color = new Color(i.color.r, i.color.g, i.color.b, L(a, end, p));
            });

        public static Tweener DOFillAmount(this Image i, float end, float duration) =>
            new Tweener(i, duration, () =>
            {
                var a = i.fillAmount;
                return p => i.fillAmount = L(a, end, p);
            });

        public static Tweener DOScale(this Transform t, float end, float duration) => t.DOScale(new Vector3(end, end, end), duration);

        public static Tweener DOScale(this Transform t, Vector3 end, float duration) =>
            new Tweener(t, duration, () =>
            {
                var a = t.localScale;
                return p => t.localScale = Vector3.LerpUnclamped(a, end, p);
            });

        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration) =>
            new Tweener(t, duration, () =>
            {
                var a = t.localPosition;
                return p => t.localPosition = Vector3.LerpUnclamped(a, end, p);
            });

        public static Tweener DOMove(this Transform t, Vector3 end, float duration) =>
            new Tweener(t, duration, () =>
            {
                var a = t.position;
                return p => t.position = Vector3.LerpUnclamped(a, end, p);
            });

        public static Tweener DOMoveX(this Transform t, float end, float duration) =>
            new Tweener(t, duration, () =>
            {
                var a = t.position.x;
                return p => t.position = new Vector3(L(a, end, p), t.position.y, t.position.z);
            });

        public static Tweener DOMoveY(this Transform t, float end, float duration) =>
            new Tweener(t, duration, () =>
            {
                var a = t.position.y;
                return p => t.position = new Vector3(t.position.x, L(a, end, p), t.position.z);
            });

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 end, float duration) =>
            new Tweener(t, duration, () =>
            {
                var a = t.anchoredPosition;
                return p => t.anchoredPosition = a + (end - a) * p;
            });

        /// <summary>Turns to the end angles; Fast takes each angle the short way round, FastBeyond360
        /// the whole difference (360 is a full turn).</summary>
        public static Tweener DORotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast) =>
            new Tweener(t, duration, () =>
            {
                var a = t.eulerAngles;
                var d = end - a;
                if (mode == RotateMode.Fast) d = new Vector3(Wrap(d.x), Wrap(d.y), Wrap(d.z));
                return p => t.eulerAngles = a + d * p;
            });

        static float Wrap(float angle) => angle - 360f * Mathf.Floor((angle + 180f) / 360f);

        /// <summary>Moves through the waypoints from the current position on a Catmull-Rom curve; the
        /// path mode (how the target faces) is not modelled.</summary>
        public static Tweener DOPath(this Transform t, Vector3[] path, float duration, PathType pathType, PathMode pathMode = PathMode.Full3D) =>
            new Tweener(t, duration, () =>
            {
                var points = new Vector3[path.Length + 1];
                points[0] = t.position;
                path.CopyTo(points, 1);
                return p => t.position = CatmullRom.Point(points, p);
            });

        public static Tweener DOPunchPosition(this Transform t, Vector3 punch, float duration, int vibrato, float elasticity) =>
            new Tweener(t, duration, () =>
            {
                var a = t.localPosition;
                return p => t.localPosition = a + punch * Punch(p, vibrato, elasticity);
            }).SetEase(Ease.Linear);

        public static Tweener DOPunchRotation(this Transform t, Vector3 punch, float duration, int vibrato, float elasticity) =>
            new Tweener(t, duration, () =>
            {
                var a = t.localEulerAngles;
                return p => t.localEulerAngles = a + punch * Punch(p, vibrato, elasticity);
            }).SetEase(Ease.Linear);

        // A swing that dies away: vibrato swings out and back, the backward halves scaled by elasticity.
        static float Punch(float p, int vibrato, float elasticity)
        {
            var k = (1f - p) * Mathf.Sin(p * Mathf.PI * 2f * Mathf.Max(vibrato, 1));
            return k < 0f ? k * elasticity : k;
        }
    }
}
