/*
 * Routine order in which a guest waits to be handed an item. InitBehavior sets the guest's
 * itemReceiver to accept only itemType without consuming it and listens for its onDone; it also
 * fills the tree's location, receiver and itemType variables. OnStateChange shows the receiver
 * only while the order is SERVABLE. OnItemReceived signals the tree and places the item in the
 * guest's hand. OnEnd stops listening, closes the suite door and consumes the held item.
 */
using UnityEngine;
using System;
using BehaviorDesigner.Runtime;
using UnityEngine.Events;

namespace EvbeRo.Game.Routines
{
    public class OrderItem : RoutineOrder
    {
        public ItemType itemType;
        protected Item item;

        public override void InitBehavior(Behavior behavior)
        {
            base.InitBehavior(behavior);
            guest.itemReceiver.dontConsume = true;
            // Variants are cleared first, so item types accepted by an earlier order do not carry
            // over.
            guest.itemReceiver.variants.Clear();
            guest.itemReceiver.variants.Add(itemType, new UnityEvent());
            guest.itemReceiver.onDone.AddListener(OnItemReceived);
            guest.itemReceiver.servantRole = servant;

            var loc = behavior.GetVariable("location") as SharedGameObject;
            // The location is filled only when the tree declares it and it is still empty. The
            // guest's suite is preferred; otherwise a RoomBase found in the scene is chosen at
            // random.
            if (loc != null && !loc.Value)
            {
                if (guest.suite)
                    loc.Value = guest.suite.gameObject;
                else
                {
                    Debug.LogWarning("Gran-gran eats wherever she wants!");
                    var rooms = FindObjectsOfType<RoomBase>();
                    loc.Value = rooms[UnityEngine.Random.Range(0, rooms.Length)].gameObject;
                }
            }
            var receiver = behavior.GetVariable("receiver") as SharedGameObject;
            if (receiver != null)
            {
                receiver.Value = guest.itemReceiver.gameObject;
            }
            var type = behavior.GetVariable("itemType") as SharedString;
            if (type != null)
            {
                type.Value = itemType;
            }
            // Resetting the item means OnEnd never consumes an item that an earlier run of this
            // order kept.
            item = null;
        }

        public override void OnEnd()
        {
            guest.itemReceiver.onDone.RemoveListener(OnItemReceived);

            if (guest.suite)
                guest.suite.DoorOpen = false;
            if (item)
                item.Consume();
        }

        public override void OnStateChange()
        {
            // The receiver is active only in the SERVABLE state, so items can be delivered only
            // while the order can be served.
            var open = state == State.SERVABLE;
            guest.itemReceiver.gameObject.SetActive(open);
            if (guest.suite)
            {
                // The door is only opened here. Closing it is left to OnEnd.
                if (open)
                    guest.suite.DoorOpen = open;

                if (guest.suite.servantPoint)
                {
                    // Passing false for worldPositionStays keeps the receiver's local offset, so
                    // it snaps to the servant point while open and returns to the guest
                    // afterwards.
                    guest.itemReceiver.transform.SetParent(
                        open ? guest.suite.servantPoint.transform
                        : guest.transform
                    , false);
                }
            }
        }

        public virtual void OnItemReceived(ItemType itemReceived, Item item = null)
        {
            guest.RoutineBehavior.SendEvent("item-received");

            // The item is kept only when the guest has an itemSlot. Otherwise this.item stays null
            // and OnEnd consumes nothing.
            if (item && guest.itemSlot)
            {
                this.item = item;
                item.transform.parent = guest.itemSlot;
                item.transform.localPosition = Vector3.zero;
                item.transform.localRotation = Quaternion.identity;
                item.gameObject.SetActive(true);
            }
        }

        public override Interactable Interactable
        {
            get
            {
                return guest.itemReceiver;
            }
        }
    }
}
