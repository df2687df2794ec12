/*
 * Tracks a timed immortality period in a timer held in its state. It announces the period's status
 * through Lives_ImmortalTimerChange on every update and every change, and granting immortality
 * also refills all lives.
 */
using System;
using System.Xml;
using EvbeRo.Events;
using EvbeRo.State.Immortality;
using EvbeRo.State.Lives;
using EvbeRo.State.Common;
using EvbeRo.Configs;

namespace EvbeRo.State
{
    public class ImmortalityController : StateController<ImmortalityController>
    {
        Immortality.State _state = new Immortality.State();

        public ImmortalityController(GameState owner) : base(owner) { }

        public override void Load(XmlNode node)
        {
            _state.Load(node);
        }

        public override void Save(XmlElement elem)
        {
            _state.Save(elem);
        }

        /// <summary>
        /// Cancels immortality when the stored start time lies after the timer's current time, then
        /// fires the status event every frame.
        /// </summary>
        public override void Update()
        {
            if (_state.ImmortalTimer.StartTime > _state.ImmortalTimer.CurrentTimerTime)
                RemoveImmortal();

            OnImmortalTimerHadChanged();
        }

        public override void Reset()
        {
            base.Reset();
        }

        public TimeDelta ImmortalTimer => _state.ImmortalTimer.NextTickDelta;

        /// <summary>
        /// Active while the start time plus the duration is still ahead of the current timer time.
        /// </summary>
        public bool IsImmortal => _state.ImmortalTimer.StartTime + _state.ImmortalTimer.DeltaTime.Span > _state.ImmortalTimer.CurrentTimerTime;

        public void BecomeImmortal(int sec)
        {
            StateController<LivesController>.Instance.RestoreAllLives();
            // An active period is lengthened by sec. Otherwise the timer restarts from now with a
            // duration of sec.
            if(IsImmortal)     
            {
                _state.ImmortalTimer.IncreaseDelta(TimeDelta.FromSec(sec));
            }
            else
            {
                _state.ImmortalTimer.ResetToCurrent();
                _state.ImmortalTimer.UpdateDelta(TimeDelta.FromSec(sec));
            }
            OnImmortalTimerHadChanged();
        }

        private void OnImmortalTimerHadChanged()
        {
            EventManager.Fire(new Lives_ImmortalTimerChange(IsImmortal, ImmortalTimer));
        }

        /// <summary>
        /// Zeroes the duration and swaps in OffTimer.Zero, so IsImmortal turns false.
        /// </summary>
        public void RemoveImmortal()
        {
            _state.ImmortalTimer.UpdateDelta(TimeDelta.Zero);
            _state.ImmortalTimer = OffTimer.Zero;
            OnImmortalTimerHadChanged();
        }
    }
}
