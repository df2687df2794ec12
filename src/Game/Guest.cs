/*
 * Extends Character with a suite, an order, an item receiver and an item slot, and reports the
 * guest to the level when its logic tree starts and as served when it ends. The suite property
 * keeps ownership two-way and mirrors the suite's transform into the logic tree's suite variable.
 * The isEvicted flag lets the served objective fire at most once per run of that tree, whether
 * Evict is called directly or by the tree ending.
 */
using UnityEngine;
using UnityEngine.AI;
using DG.Tweening;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using EvbeRo.Events;

namespace EvbeRo.Game
{

    public class Guest : Character
    {
        [SerializeField]
        protected Suite _suite;
        public Suite suite
        {
            get { return _suite; }
            set
            {
                // The old suite is released only when a different one replaces it, so reassigning
                // the same suite keeps its owner.
                if (_suite && _suite != value)
                {
                    _suite.Owner = null;
                }

                _suite = value;

                if (_suite)
                {
                    _suite.Owner = this;
                }

                LogicBehavior.SetVariableValue("suite", value ? value.transform : null);
            }
        }
        public Order order;
        public ItemConsumerVariant itemReceiver;
        public Transform itemSlot;
        public bool ignoresGuestCounter;
        private bool isEvicted;

        public class OnOrderUpdateEvent : UnityEngine.Events.UnityEvent<Order> { }
        public OnOrderUpdateEvent OnOrderUpdate = new OnOrderUpdateEvent();
        public OnOrderUpdateEvent OnOrderDecay = new OnOrderUpdateEvent();

        protected new void Awake()
        {
            base.Awake();

            if (!itemReceiver) {
                itemReceiver = transform.GetComponentInChildren<ItemConsumerVariant>(true);
            }
            itemReceiver.gameObject.SetActive(false);

            if (!itemSlot && animator) {
                itemSlot = animator.transform.Find("itemSlot");
            }

            // Subscribed after base.Awake, which is where LogicBehavior is found.
            LogicBehavior.OnBehaviorStart += LogicBehavior_OnBehaviorStart;
            LogicBehavior.OnBehaviorEnd += Evict;
        }

        void LogicBehavior_OnBehaviorStart(Behavior behavior)
        {
            // Reset on each start so a restarted tree can report the guest as served again.
            isEvicted = false;
            if (!ignoresGuestCounter)
                CommonStarter<LevelController>.Instance.OnGuestSpawned.Invoke(this);
        }

        public void Evict(Behavior behavior = null)
        {
            if (!isEvicted)
            {
                if (!ignoresGuestCounter)
                    EventManager.Fire(new Events.Objective_GuestServed());
                isEvicted = true;
            }
        }

        public void ForceVacate()
        {
            if (suite)
            {
                // Marked dirty first; the setter then clears the suite's owner.
                suite.MakeDirty();
                suite = null;
            }
        }
    }
}
