// Stand-in for DOTween (DG.Tweening): the entry point, the settings and controls of a tween, and the
// hidden runner object that advances the playing tweens on the engine's frame loop. The game's DOTween
// settings (editor data) make tweens independent of Time.timeScale: windows animate while paused.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();
    }

    // Settings and controls accept null as DOTween's do, since callers use them on a sequence not made yet.
    public static class TweenExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null) t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null) t.delay = delay;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKill) where T : Tween
        {
            if (t != null) t.autoKill = autoKill;
            return t;
        }

        // Tweens play from the moment they are made (DOTween's autoplay); nothing pauses them.
        public static T Play<T>(this T t) where T : Tween => t;

        public static void PlayForward(this Tween t) { }

        public static void Restart(this Tween t)
        {
            if (t != null && !t.killed) t.Rewind();
        }

        /// <summary>Jumps to the end; the callbacks passed on the way fire only withCallbacks.</summary>
        public static void Complete(this Tween t, bool withCallbacks = false)
        {
            if (t == null || t.killed) return;
            t.Goto(t.Length, withCallbacks);
            if (t.autoKill) t.killed = true;
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed) return;
            if (complete) t.Complete(true);
            t.killed = true;
        }
    }

    sealed class TweenRunner : MonoBehaviour
    {
        static TweenRunner _runner;
        static readonly List<Tween> _tweens = new List<Tween>();

        // A missing runner means a new world (Engine.Reset destroys every object), so old tweens go.
        internal static void Add(Tween t)
        {
            if (!_runner)
            {
                _tweens.Clear();
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                _runner = go.AddComponent<TweenRunner>();
            }
            _tweens.Add(t);
        }

        void Update()
        {
            foreach (var t in _tweens.ToArray())
            {
                if (t.killed || t.parent != null) continue;
                t.clock += Time.unscaledDeltaTime;
                t.Goto(t.clock, true);
                if (t.Done && t.autoKill) t.killed = true;
            }
            _tweens.RemoveAll(t => t.killed || t.parent != null);
        }
    }
}
