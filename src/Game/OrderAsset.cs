/*
 * Order assets hold shared settings, and GuestRoutineOrder builds an order of type T for a guest
 * by copying them.
 */
using UnityEngine;

namespace EvbeRo.Game
{
    /// <summary>
    /// Asset describing an order; CreateOrder makes one for a guest.
    /// </summary>
    public abstract class OrderAsset : ScriptableObject
    {
        public Servant.Role servant;
        public Sprite icon;
        public Order.Config config;
        public LikesBonus likes;

        public abstract Order CreateOrder(Guest guest);
    }

    public class GuestRoutineOrder<T> : OrderAsset where T : RoutineOrder
    {
        public override Order CreateOrder(Guest guest)
        {
            return ICreateOrder(guest);
        }

        protected T ICreateOrder(Guest guest)
        {
            // A fresh ScriptableObject per order, starting in TRANSLATING; RoutineOrder.Update
            // reads orderState, which only InitBehavior sets.
            var order = CreateInstance<T>();
            order.guest = guest;
            order.asset = this;
            order.servant = servant;
            order.icon = icon;
            // Config is a struct, so the order gets its own copy; likes stay on the asset, where
            // GetLikes reads them through order.asset.
            order.config = config;
            return order;
        }
    }
}
