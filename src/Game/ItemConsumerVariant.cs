/*
 * Timed task accepting any of several item types: OnStart picks the first key in the variants
 * dictionary that the servant holds and keeps it until the end, and success uses that item and
 * runs both onDone and the event for that type.
 */
using UnityEngine;
using UnityEngine.Events;
using BehaviorDesigner.Runtime.Tasks;

namespace EvbeRo.Game
{
    public class ItemConsumerVariant : TimedInteractable
    {
        [System.Serializable]
        public class ItemTypeVariantCallbacks : SerializableDictionary<ItemType, UnityEvent> { }
        public class OnItemConsumed : UnityEvent<ItemType, Item> { }

        [SerializableDictionary]
        public ItemTypeVariantCallbacks variants;

        public OnItemConsumed onDone = new OnItemConsumed();

        protected ItemType consumed;

        public bool dontConsume = false;

        public override bool OnStart(Servant servant)
        {
            foreach (ItemType key in variants.Keys)
            {
                if (servant.HasItem(key))
                {
                    consumed = key;
                    return base.OnStart(servant);
                }
            }

            var first = true;
            foreach (ItemType key in variants.Keys)
            {
                // Pings every accepted type's hints but shows a cloud only for the first, so the
                // servant gets a single cloud.
                HintController.Show(key, first ? servant : null);
                first = false;
            }
            return false;
        }

        public override void OnEnd(Servant servant, TaskStatus status)
        {
            base.OnEnd(servant, status);
            if (status == TaskStatus.Success)
            {
                var consumedOne = servant.UseItem(consumed, dontConsume);
                onDone.Invoke(consumed, consumedOne);
                variants[consumed].Invoke();
            }
        }
    }
}
