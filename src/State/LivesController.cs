/*
 * Keeps the life count and a restore timer that adds lives back over time, capped at the
 * configured maximum. Changes fire Lives_CountChange or Lives_TimerChange, and most also write the
 * whole game state through the owner. Losing a life is skipped while immortality is active.
 */
using System.Xml;
using EvbeRo.Events;
using EvbeRo.Configs;
using EvbeRo.State.Lives;
using EvbeRo.State.Common;

namespace EvbeRo.State
{
    public class LivesController : StateController<LivesController>
    {
        Lives.State _state = new Lives.State();

        public LivesController(GameState owner) : base(owner) { }


        /// <summary>
        /// PostInit runs before Load in GameState.Reload. A negative count is filled with MaxLives
        /// here, and a saved value then replaces it.
        /// </summary>
        public override void PostInit()
        {
            if (_state.Lives < 0)
                _state.Lives = MaxLives;
        }

        public override void Load(XmlNode node)
        {
            _state.Load(node);

            // Так вышло, что после загруека в моменте вызывается OnUpdate, а LiveTimer
            // еще не проинициализирован, поэтому эвенты триггерим вручную
            OnLivesHadChanged();
            OnLiveTimerHadChanged();
        }

        public override void PostLoad()
        {
            CheckAutoUpgrade();
            _state.LiveTimer.PostInit(MaxLiveTimer);
        }

        public override void Save(XmlElement elem)
        {
            _state.Save(elem);
        }

        /// <summary>
        /// Check returns how many restore ticks have passed. For example, with 3 of 5 lives and 4
        /// ticks, the sum 7 is clamped to 5. The state is saved only when lives were added, but the
        /// timer event fires every frame.
        /// </summary>
        public override void Update()
        {
            var n = _state.LiveTimer.Check();

            if (n > 0)
            {
                _state.Lives = UnityEngine.Mathf.Clamp(Lives + n, 0, MaxLives);

                OnLivesHadChanged();

                Owner.Save();
            }

            OnLiveTimerHadChanged();
        }

        public override void Reset()
        {
            base.Reset();
        }

        private void OnLivesHadChanged()
        {
            EventManager.Fire(new Lives_CountChange(Lives));
        }

        private void OnLiveTimerHadChanged()
        {
            EventManager.Fire(new Lives_TimerChange(_state.LiveTimer.IsAvailable, LiveTimer));
        }


        public int Lives => _state.Lives;
        public int MaxLives => GeneralConfigs.MaxLives;
        public bool IsMaxLives => Lives >= MaxLives;

        /// <summary>
        /// Reported as zero while lives are full, since no restore is pending.
        /// </summary>
        public TimeDelta LiveTimer => !IsMaxLives ? _state.LiveTimer.NextTickDelta : TimeDelta.Zero;
        public TimeDelta MaxLiveTimer => TimeDelta.FromSec(GeneralConfigs.LiveRestoreTime);

        public bool IsTimerAvailable => _state.LiveTimer.IsAvailable;


        public bool TryRestoreOneLive()
        {
            if (!IsMaxLives)
            {
                _state.Lives++;
                OnLivesHadChanged();
                OnLiveTimerHadChanged();
                Owner.Save();
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// At full lives one life is taken without saving. If the count is then at most one below
        /// the maximum, the timer restarts for a full interval. For example, 5 of 5 becomes 4 with
        /// a fresh timer, while 3 of 5 is left alone.
        /// </summary>
        public void AdjustLivesAfterLostLevel()
        {
            if (IsMaxLives)
            {
                _state.Lives--;
                OnLivesHadChanged();
            }

            if (Lives >= MaxLives - 1)
            {
                _state.LiveTimer.ResetToCurrent();
                _state.LiveTimer.UpdateDelta(MaxLiveTimer);
                OnLiveTimerHadChanged();
            }
        }

        public void RestoreDroppedLive()
        {
            _state.Lives = UnityEngine.Mathf.Clamp(Lives + 1, 0, MaxLives);
            OnLivesHadChanged();
            OnLiveTimerHadChanged();
            Owner.Save();
        }

        public void AddLive()
        {
            if (IsMaxLives)
                return;

            _state.Lives = UnityEngine.Mathf.Clamp(Lives + 1, 0, MaxLives);
            EventManager.Fire(new Lives_CountChange(Lives));
            Owner.Save();
        }

        public void DropLive()
        {
            if (StateController<ImmortalityController>.Instance.IsImmortal)
                return;
             
            // The timer starts when the first life is lost, so the first restore comes one full
            // interval after leaving the maximum.
            if (IsMaxLives)
            {
                _state.LiveTimer.ResetToCurrent();
                _state.LiveTimer.UpdateDelta(MaxLiveTimer);
            }

            // At zero lives the count stays zero, but the events and the save still happen.
            _state.Lives = UnityEngine.Mathf.Clamp(Lives - 1, 0, MaxLives);
            OnLivesHadChanged();
            OnLiveTimerHadChanged();
            Owner.Save();
        }

        public void RestoreAllLives()
        {
            _state.Lives = MaxLives;
            EventManager.Fire(new Lives_CountChange(Lives));

            Owner.Save();
        }

        public void CheckAutoUpgrade()
        {
        }

    }
}
