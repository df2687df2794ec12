/*
 * Asset that creates OrderItem orders. It copies its itemType onto each order, which then becomes
 * the one type the guest's receiver accepts.
 */
using UnityEngine;

namespace EvbeRo.Game.Routines
{
    [CreateAssetMenu(fileName = "New OrderItem", menuName = "Hotel/Order Item", order = 1)]
    public class OrderItemAsset : GuestRoutineOrder<OrderItem>
    {
        public ItemType itemType;

        public override Order CreateOrder(Guest guest)
        {
            var order = base.ICreateOrder(guest);
            order.itemType = itemType;
            return order;
        }

    }
}
