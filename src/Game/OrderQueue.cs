using System.Collections.Generic;
using EvbeRo.Game.Routines;

namespace EvbeRo.Game
{
    /// <summary>
    /// Named queue where issued orders meet the guests waiting for one, first come first served.
    /// A guest that takes an order leaves the queue, and so does the order.
    /// </summary>
    public class OrderQueue
    {
        static readonly Dictionary<string, OrderQueue> queues = new Dictionary<string, OrderQueue>();

        readonly List<IQueuedOrder> orders = new List<IQueuedOrder>();
        readonly List<IQueuedGuest> guests = new List<IQueuedGuest>();

        public static OrderQueue Get(string name)
        {
            OrderQueue queue;
            if (!queues.TryGetValue(name, out queue))
                queues[name] = queue = new OrderQueue();
            return queue;
        }

        public void Add(IQueuedOrder order)
        {
            var guest = guests.Find(g => g.TryAssignOrder(order));
            if (guest != null)
                guests.Remove(guest);
            else
                orders.Add(order);
        }

        public void Add(IQueuedGuest guest)
        {
            var order = orders.Find(o => guest.TryAssignOrder(o));
            if (order != null)
                orders.Remove(order);
            else
                guests.Add(guest);
        }

        public void Remove(IQueuedOrder order)
        {
            orders.Remove(order);
        }

        public void Remove(IQueuedGuest guest)
        {
            guests.Remove(guest);
        }
    }
}
