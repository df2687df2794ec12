/*
 * Queue of guests that keeps a second hard queue beside the base queue: guests beyond the number
 * of seats wait there, and each time someone leaves, the guest who now reaches the last seat gets
 * a ready event. It also locks orders so only the first guest with a servable or translating order
 * can be served, and can optionally advance the current guest when that guest's order completes or
 * expires.
 */
using UnityEngine;
using System.Collections.Generic;
using EvbeRo.Utils;
using EvbeRo.Game.Routines;
using UnityEngine.Events;

namespace EvbeRo.Game
{
    public class GuestQueue : CharacterQueueBase<Guest>
    {
        public static bool UseHardQueue = true;
        public bool ShowLockedOrders = false;
        public bool ReadyOnFirstServed = false;

        LinkedList<Guest> hardQueue = new LinkedList<Guest>();

        public bool EnqueueHard(GameObject go)
        {
            var guest = go.GetComponent<Guest>();
            hardQueue.AddLast(guest);
            guest.RoutineBehavior.SetVariableValue("queueRoom", room.gameObject);
            // With 3 seats the first three hard-queued guests get "hardQueue-ready" at once and
            // the fourth waits.
            var fits = hardQueue.Count <= seats.Length;
            if (fits)
            {
                guest.RoutineBehavior.SendEvent("hardQueue-ready");
            }
            return fits;
        }

        protected Guest HardQueueByIndex(int index)
        {
            LinkedListNode<Guest> node = hardQueue.First;
            // Walks forward index steps but stops at the last node, so an index past the end
            // returns the last guest.
            for (int i = 0; i < index && node.Next != null; i++, node = node.Next) ;
            return node.Value;
        }

        public override bool Enqueue(GameObject go)
        {
            var guest = go.GetComponent<Guest>();
            base.Enqueue(go);

            guest.OnOrderUpdate.AddListener(UpdateOrderLocks);
            UpdateOrderLocks();

            return hardQueue.Count <= seats.Length;
        }

        public override void Release(GameObject character)
        {
            var guest = character.GetComponent<Guest>();
            hardQueue.Remove(guest);

            base.Release(character);

            guest.OnOrderUpdate.RemoveListener(UpdateOrderLocks);

            // With 3 seats and 4 hard-queued guests, a release leaves 3, and the guest at index 2,
            // previously the fourth, is told it now fits.
            if (UseHardQueue && hardQueue.Count >= seats.Length)
            {
                HardQueueByIndex(seats.Length - 1).RoutineBehavior.SendEvent("hardQueue-ready");
            }

            UpdateOrderLocks();
        }

        protected void UpdateOrderLocks(Order order = null)
        {
            Guest servable = null;
            foreach (var guest in queue)
            {
                if (guest.order != null)
                {
                    if (guest.order.state == Order.State.SERVABLE || guest.order.state == Order.State.TRANSLATING)
                    {
                        if (servable == null)
                        {
                            servable = guest;
                            guest.order.IsLocked = false;
                        }
                        else
                        {
                            guest.order.IsLocked = true;
                        }
                    }
                }
            }

            // If current is the last guest, current stays the same and is sent "queue-ready"
            // again.
            if (ReadyOnFirstServed && order != null && order.guest == current &&
                (order.state == Order.State.COMPLETE || order.state == Order.State.EXPIRED))
            {
                var node = queue.Find(current);
                if (node.Next != null)
                    current = node.Next.Value;

                if (current)
                    current.RoutineBehavior.SendEvent("queue-ready");
            }
        }
    }
}
