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
        /// Time bands: up to fast the order is FAST, up to medium MEDIUM, then SLOW.
        /// </summary>
        [Serializable]
        public struct Config
        {
            public float fast;
            public float medium;
            public bool neverExpires;
        }

        public Guest guest;
        public OrderAsset asset;
        public Servant.Role servant;
        public Sprite icon;
        public Config config;
        public float t;
        public Speed speed;

        protected State _state;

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

        public virtual LikesBonus GetLikes()
        {
            throw new NotImplementedException();
        }

        public void Update(float dt)
        {
            throw new NotImplementedException();
        }

        public void Renew()
        {
            throw new NotImplementedException();
        }

        public float GetStageDecayPercent()
        {
            throw new NotImplementedException();
        }

        public float GetRemainingTime()
        {
            throw new NotImplementedException();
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
        public virtual void InitBehavior(Behavior behavior)
        {
            throw new NotImplementedException();
        }
    }
}
