/*
 * Character that works through the shared task queue for its role and carries items in a fixed set
 * of hand slots. The static lookups pick a servant by role, or the nearest idle one when a target
 * is given. Pick-up, use and drop keep itemsCarried packed from slot 0. They mirror each change
 * into InventoryTest and into the animator's Items count through UpdateItems. On start the servant
 * wires up its logic tree, turns on booster effects and subscribes to game end so it can play a
 * win or lose animation.
 */
namespace EvbeRo.Game {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using BehaviorDesigner.Runtime;
    using BehaviorDesigner.Runtime.Tasks;
    using Events;
    using State;
    using State.Common;
    using UI;
    using UnityEngine;

    public class Servant : Character {
        public enum Role {
            Bellboy,
            Hostess,
            Chef
        }

        public Role role;

        public List<Transform> itemSlots;

        public GameObject timer;
        public GameObject superFx;

        public Interactable CurrentTask {
            get; set;
        }

        /// <summary>
        /// A servant counts as busy while it holds a task, or while its role's queue still has
        /// entries even before it takes one.
        /// </summary>
        public bool IsBusy {
            get {
                return CurrentTask != null || !TaskQueue.GetInstance(role).IsEmpty();
            }
            private set {}
        }

        List<GameObject> itemsCarried = new List<GameObject>();

        /// <summary>
        /// Returns the first servant of that role found, or null if there is none.
        /// </summary>
        public static Servant GetServant(Role role) {
            return Array.Find(
                FindObjectsOfType<Servant>(),
                s => s.role == role
            );
        }

        public static Servant GetServant(Role role, Transform target) {
            var servants = Array.FindAll(
                FindObjectsOfType<Servant>(),
                s => s.role == role
            );

            Servant currentServant = null;
            float minDistance = float.MaxValue;

            for(int i = 0; i < servants.Length; i++) {
                var servant = servants[i];

                if (servant.IsBusy) continue;

                var distance = Floor.GetDistance(servant.transform, target);
                // Uses <=, so among equally distant idle servants the last one found wins; returns
                // null when all are busy or none exist.
                if ( distance <= minDistance ) {
                    minDistance = distance;
                    currentServant = servant;
                }
            }

            return currentServant;
        }

        protected void Start() {
            LogicBehavior
                .SetVariableValue("self", gameObject);

            if (role == Role.Bellboy && StateController<BoostersController>.Instance.IsBoosterActive(BoosterName.SuperBellboy))
            {
                var speedBooster = superFx.GetComponent<SpeedBooster>();
                if (speedBooster) {
                    speedBooster.enabled = true;
                    speedBooster.gameObject.SetActive(true);
                }
            }
            else if (role == Role.Hostess && StateController<BoostersController>.Instance.IsBoosterActive(BoosterName.SuperHostess))
            {
                superFx.SetActive(true);
            }

            EventManager.Subscribe<Game_End>(this, GameEnd);
        }

        void OnDisable() {
            EventManager.Unsubscribe<Game_End>(GameEnd);
        }

        public void GameEnd(Game_End e) {

            if (e.Win) {
                animator.SetTrigger("Win");
                return;
            } 

            animator.SetTrigger("Lose");
        }

        public bool PickUpItem(GameObject item) {
            // When every slot is full, juggler test mode makes room by dropping the item in slot
            // 0; otherwise the pickup is refused.
            if (itemsCarried.Count >= itemSlots.Count) {
                if (InventoryTest.EnableJugglerTest) {
                    DropItem(0);
                }
                else {
                    Debug.Log("Can';t puickup no free hands " + item.name);
                    return false;
                }
            }

            item.SetActive(true);

            // The new item goes into the first free slot, whose index equals the current count.
            item.transform.parent = itemSlots[itemsCarried.Count];
            item.transform.localPosition = Vector3.zero;
            item.transform.localRotation = Quaternion.identity;

            itemsCarried.Add(item);

            var itemComp = item.GetComponent<Item>();
            if (itemComp) {
                itemComp.isQueued = true;
            }

            // The collider stays off while the item is carried and is re-enabled only when an
            // indestructible item is dropped to the floor.
            var collider = item.GetComponent<Collider2D>();

            if (collider) {
                collider.enabled = false;
            }

            UpdateItems();

            InventoryTest.Instance.AddItem(itemComp.type);

            return true;
        }

        public Item UseItem(ItemType type, bool dontDestroy = false) {
            var itemObject = itemsCarried.Find(o => o.GetComponent<Item>().type == type);

            if (itemObject) {
                var item = itemObject.GetComponent<Item>();

                itemsCarried.Remove(itemObject);
                // Moves the item out of the hand to the servant's parent before it is consumed or
                // handed back.
                itemObject.transform.parent = transform.parent;

                item.isQueued = false;
                UpdateItems();

                // With dontDestroy, the item is returned still alive for the caller to place.
                if (!dontDestroy) {
                    item.Consume();
                }

                InventoryTest.Instance.RemoveItem(type);

                return item;
            }

            return null;
        }

        public void DropItem(ItemType type, bool ignoreIndestructible = false) {
            int index = itemsCarried.FindIndex(o => o.GetComponent<Item>().type == type);
            if (index >= 0) {
                DropItem(index, ignoreIndestructible);
            }
        }

        public void DropItem(int index, bool ignoreIndestructible = false) {
            // Out-of-range indexes are ignored; with ignoreIndestructible set, indestructible
            // items stay in hand.
            if (itemsCarried.Count <= index) return;

            var item = itemsCarried[index].GetComponent<Item>();
            if (ignoreIndestructible && item.indestructible) return;

            itemsCarried.Remove(item.gameObject);
            item.transform.parent = null;
            UpdateItems();

            InventoryTest.Instance.RemoveItem(item.type);
            
            // Indestructible items are placed on the servant's current floor and become clickable
            // again; all other items are consumed.
            if (item.indestructible) {
                personWalker.currentFloor.GroundObject(item.gameObject);

                var collider = item.GetComponent<Collider2D>();

                if (collider) {
                    collider.enabled = true;
                }
            } else {
                item.Consume();
            }
        }

        /// <summary>
        /// Re-seats every carried item after a removal so gaps close. For example, dropping slot 0
        /// of two moves the remaining item from slot 1 to slot 0, and Items becomes 1.
        /// </summary>
        protected void UpdateItems() {
            for (int i = 0; i < itemsCarried.Count; i++) {
                var itemObject = itemsCarried[i];
                itemObject.transform.parent = itemSlots[i];
                itemObject.transform.localPosition = Vector3.zero;
                itemObject.transform.localRotation = Quaternion.identity;
            }

            animator.SetInteger("Items", itemsCarried.Count);
        }

        public bool HasFreeHands(int hands = 1) {
            if (InventoryTest.EnableJugglerTest) {
                return true;
            }

            // For example, with two slots and one item carried, HasFreeHands(1) is true and
            // HasFreeHands(2) is false.
            return itemsCarried.Count + hands <= itemSlots.Count;
        }

        public bool HasItem(ItemType type) {
            return itemsCarried.Exists(i => i.GetComponent<Item>().type == type);
        }

        /// <summary>
        /// Clears only the first bellboy found and keeps its indestructible items. Items are
        /// collected first because itemsCarried cannot change while it is being enumerated.
        /// </summary>
        public static void DestroyItems() {
            var bb = Array.Find(
                FindObjectsOfType<Servant>(),
                s => s.role == Role.Bellboy
            );

            if (bb) {
                var itemsToDestroy = new List<GameObject>();

                foreach (var item in bb.itemsCarried) {
                    Item itemComp = item.GetComponent<Item>();

                    if (!itemComp || !itemComp.indestructible) { itemsToDestroy.Add(item); }
                }

                foreach (var item in itemsToDestroy) {
                    bb.itemsCarried.Remove(item);
                    item.GetComponent<Item>().Consume();

                }

                bb.UpdateItems();
            }
        }

#region Task Commands

        public void GetNextTask() {
            CurrentTask = TaskQueue.GetInstance(role).PopNextTask();

            // Passes the popped task's object and transform to the logic tree as nextTask and
            // nextTaskTransform.
            LogicBehavior.SetVariableValue("nextTask", CurrentTask.gameObject);
            LogicBehavior.SetVariableValue("nextTaskTransform", CurrentTask.transform);
        }

#endregion Task Commands
    }
}
