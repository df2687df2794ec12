using System;
using UnityEngine;
using BehaviorDesigner.Runtime;

namespace EvbeRo.Game
{
    /// <summary>
    /// A guest's order, created from an OrderAsset: its state, timer t and speed band.
    /// </summary>
    public abstract class Order : ScriptableObject
    {
        public enum State { SERVABLE, IN_SERVICE, TRANSLATING, COMPLETE, EXPIRED }
        public enum Speed { FAST, MEDIUM, SLOW }

        /// <summary>
        /// Time bands of a servable order: below fast it is FAST, below medium MEDIUM, then SLOW;
        /// at slow it expires unless neverExpires.
        /// </summary>
        [Serializable]
        public struct Config
        {
            public float fast;
            public float medium;
            public float slow;
            public bool neverExpires;
        }

        public Guest guest;
        public OrderAsset asset;
        public Servant.Role servant;
        public Sprite icon;
        public Config config;
        public float t;
        public Speed speed;

        /// <summary>
        /// An order is on its way until its Routine tree makes it servable.
        /// </summary>
        protected State _state = State.TRANSLATING;

        /// <summary>
        /// Every change goes to OnStateChange and the guest's OnOrderUpdate; an expiry also to the
        /// level's OnOrderExpired.
        /// </summary>
        public State state
        {
            get { return _state; }
            set
            {
                _state = value;
                OnStateChange();
                guest.OnOrderUpdate.Invoke(this);
                if (value == State.EXPIRED)
                    CommonStarter<LevelController>.Instance.OnOrderExpired.Invoke(this);
            }
        }

        public Sprite Icon
        {
            get { return icon; }
        }

        public bool IsLocked { get; set; }

        public LikesBonus Reward { get; set; }

        public abstract Interactable Interactable { get; }

        /// <summary>
        /// The asset's likes, and the mood's bonus when the guest is happy.
        /// </summary>
        public virtual LikesBonus GetLikes()
        {
            var likes = asset.likes;
            var mood = guest.GetComponentInChildren<Mood>();
            if (mood && mood.isHappy)
                likes.Apply(new LikesBonus(mood.HappyBonus));
            return likes;
        }

        /// <summary>
        /// The timer runs while the order is servable and not locked.
        /// </summary>
        public virtual void Update(float dt)
        {
            if (state != State.SERVABLE || IsLocked)
                return;
            t += dt;
            UpdateSpeed();
            if (t >= config.slow && !config.neverExpires)
                state = State.EXPIRED;
        }

        protected void UpdateSpeed()
        {
            var band = t < config.fast ? Speed.FAST : t < config.medium ? Speed.MEDIUM : Speed.SLOW;
            if (band != speed)
            {
                speed = band;
                guest.OnOrderDecay.Invoke(this);
            }
        }

        public void Renew()
        {
            t = 0;
            UpdateSpeed();
        }

        /// <summary>
        /// The share of the current band already spent, from 0 to 1.
        /// </summary>
        public float GetStageDecayPercent()
        {
            var from = speed == Speed.FAST ? 0 : speed == Speed.MEDIUM ? config.fast : config.medium;
            var to = speed == Speed.FAST ? config.fast : speed == Speed.MEDIUM ? config.medium : config.slow;
            return Mathf.Clamp01((t - from) / (to - from));
        }

        public float GetRemainingTime()
        {
            return config.neverExpires ? float.PositiveInfinity : config.slow - t;
        }

        public virtual void OnStateChange()
        {
        }

        public virtual void OnEnd()
        {
        }
    }

    /// <summary>
    /// Order performed by the guest's Routine tree.
    /// </summary>
    public abstract class RoutineOrder : Order
    {
        protected SharedOrderState orderState;

        /// <summary>
        /// Binds the order to the tree's "orderState": the tree starts from the order's state.
        /// </summary>
        public virtual void InitBehavior(Behavior behavior)
        {
            orderState = behavior.GetVariable("orderState") as SharedOrderState;
            orderState.Value = state;
        }

        /// <summary>
        /// A state the tree set is taken first.
        /// </summary>
        public override void Update(float dt)
        {
            if (orderState.Value != state)
                state = orderState.Value;
            base.Update(dt);
        }
    }
}
