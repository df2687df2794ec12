/*
 * Extends OrderItem so the receiver also accepts every item type keyed in variants. It records
 * which type actually arrived and adds that type's bonus in GetLikes. When the asset is an
 * OrderItemVariantAsset, its servant role replaces the one set by the base class.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using UnityEngine.Events;

namespace EvbeRo.Game.Routines
{
    public class OrderItemVariant : OrderItem
    {
        protected ItemType itemReceived;

        public OrderItemVariantAsset.ItemTypeVariantBonus variants;

        public override void InitBehavior(Behavior behavior)
        {
            base.InitBehavior(behavior);

            var vasset = asset as OrderItemVariantAsset;
            if (vasset)
            {
                guest.itemReceiver.servantRole = vasset.servant;
            }

            // These types are added after base.InitBehavior has cleared the variants and
            // registered itemType, so they extend the base type rather than replace it.
            foreach (var t in variants.Keys)
            {
                guest.itemReceiver.variants.Add(t, new UnityEvent());
            }
        }

        public override void OnItemReceived(ItemType itemReceived, Item item)
        {
            base.OnItemReceived(itemReceived, item);
            this.itemReceived = itemReceived;
        }

        public override LikesBonus GetLikes()
        {
            var bonus = base.GetLikes();
            // Before any item arrives, itemReceived holds its default value, so a bonus is only
            // applied if variants has a key for that value.
            if (variants.ContainsKey(itemReceived))
                bonus.Apply(variants[itemReceived]);
            return bonus;
        }
    }
}
