// Stand-in for DOTween (DG.Tweening), a small replacement written from the game's calls: a Tween moves
// over its duration after its delay; a Tweener sets one value of its target, read at its start; a
// Sequence runs its tweens and callbacks at their places on its timeline, in time order.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { OutQuad, Linear, InOutQuad }

    public abstract class Tween
    {
        internal float delay, duration, clock;
        internal float at = -1f; // time reached after the delay; -1 before the start
        internal Ease ease = Ease.OutQuad;
        internal bool autoKill = true, killed;
        internal Sequence parent;

        protected Tween() => TweenRunner.Add(this);

        internal float Length => delay + duration;

        internal bool Done => at >= duration;

        /// <summary>Moves forward to time t, counted from the start with the delay.</summary>
        internal void Goto(float t, bool callbacks)
        {
            var to = Math.Min(t - delay, duration);
            if (to < 0f || to <= at) return;
            var from = at;
            at = to;
            Advance(from, to, callbacks);
        }

        internal abstract void Advance(float from, float to, bool callbacks);

        internal virtual void Rewind()
        {
            at = -1f;
            clock = 0f;
        }
    }

    public class Tweener : Tween
    {
        readonly UnityEngine.Object _target;
        readonly Func<Action<float>> _begin;
        Action<float> _set;

        // begin reads the start value and gives the setter for an eased progress from 0 to 1.
        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> begin)
        {
            _target = target;
            this.duration = duration;
            _begin = begin;
        }

        internal override void Advance(float from, float to, bool callbacks)
        {
            if (!_target) return;
            _set ??= _begin();
            var p = duration > 0f ? to / duration : 1f;
            _set(ease == Ease.Linear ? p : ease == Ease.InOutQuad ? (p < 0.5f ? 2f * p * p : 1f - 2f * (1f - p) * (1f - p)) : 1f - (1f - p) * (1f - p));
        }

        internal override void Rewind()
        {
            if (_target) _set?.Invoke(0f);
            base.Rewind();
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween, TweenCallback callback)> _items = new List<(float, Tween, TweenCallback)>();
        float _joinAt;

        internal Sequence() { }

        public Sequence Append(Tween t) => Insert(duration, t);

        public Sequence Join(Tween t) => Insert(_joinAt, t);

        public Sequence Insert(float at, Tween t)
        {
            t.parent = this;
            _joinAt = at;
            _items.Add((at, t, null));
            duration = Math.Max(duration, at + t.Length);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            _joinAt = duration;
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback) => InsertCallback(duration, callback);

        public Sequence PrependCallback(TweenCallback callback) => InsertCallback(0f, callback);

        public Sequence InsertCallback(float at, TweenCallback callback)
        {
            _items.Add((at, null, callback));
            duration = Math.Max(duration, at);
            return this;
        }

        // Steps through every start and end of a part inside (from, to], so that a big jump (Complete)
        // still starts each tween from the value the one before left and fires callbacks in time order.
        internal override void Advance(float from, float to, bool callbacks)
        {
            var stops = new SortedSet<float> { to };
            foreach (var i in _items)
            {
                if (i.at > from && i.at < to) stops.Add(i.at);
                var end = i.at + (i.tween?.Length ?? 0f);
                if (end > from && end < to) stops.Add(end);
            }
            foreach (var stop in stops)
            {
                for (int n = 0; n < _items.Count && !killed; n++)
                {
                    var i = _items[n];
                    if (i.tween != null)
                    {
                        if (stop >= i.at) i.tween.Goto(stop - i.at, callbacks);
                    }
                    else if (callbacks && i.at > from && i.at <= stop) i.callback();
                }
                from = stop;
            }
        }

        internal override void Rewind()
        {
            for (int n = _items.Count - 1; n >= 0; n--) _items[n].tween?.Rewind();
            base.Rewind();
        }
    }
}
