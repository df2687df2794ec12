/*
 * Asset that creates OrderItemVariant orders. ItemTypeVariantBonus maps extra accepted item types
 * to likes bonuses. CreateOrder hands each order the asset's own dictionary instance, so all
 * orders share it.
 */
using UnityEngine;

namespace EvbeRo.Game.Routines
{
    [CreateAssetMenu(fileName = "New OrderItemVariant", menuName = "Hotel/Order Item Variant", order = 1)]
    public class OrderItemVariantAsset : GuestRoutineOrder<OrderItemVariant>
    {
        public ItemType itemType;

        [System.Serializable]
        public class ItemTypeVariantBonus : SerializableDictionary<ItemType, LikesBonus>
        {

        }

        [SerializableDictionary()]
        public ItemTypeVariantBonus variants;

        public override Order CreateOrder(Guest guest)
        {
            var order = base.ICreateOrder(guest);
            order.itemType = itemType;
            order.variants = variants;
            return order;
        }
    }
}
