/*
 * Behavior-tree action that switches a servant of the given role between acting as itself and
 * acting as a guest. The first run disables the servant's own trees and saves its logic tree in a
 * static per-role map. It then copies an item-consumer child from a reference guest and adds a
 * Guest component driven by the supplied tree. A later run on the same servant finds that Guest,
 * removes it, and one frame later restores the saved tree and re-enables the servant. The task
 * succeeds in a single update.
 */
namespace EvbeRo.Game {
    using System;
    using System.Collections.Generic;
    using BehaviorDesigner.Runtime;
    using BehaviorDesigner.Runtime.Tasks;
    using DG.Tweening;
    using EvbeRo.UI;
    using State;
    using UnityEngine;
    using UnityEngine.Events;

    [TaskCategory("Cutscene")]
    public class ConvertToGuest : BehaviorDesigner.Runtime.Tasks.Action {
        /// <summary>
        /// Static, so the saved tree survives across separate task instances; converting back
        /// expects an earlier conversion of that role.
        /// </summary>
        static Dictionary<Servant.Role, ExternalBehavior> savedBeh = new Dictionary<Servant.Role, ExternalBehavior>();
        private Servant servantComp;
        public Servant.Role servant;
        public ExternalBehavior behavior;
        public GameObject referenceGuestBase;

        System.Collections.IEnumerator ResetLogic() {
            // Restoring waits one frame, so the Destroy calls made this frame have taken effect
            // first.
            yield return null;

            servantComp.LogicBehavior.ExternalBehavior = savedBeh[servant];
            servantComp.enabled = true;
        }

        public override TaskStatus OnUpdate() {
            var servantComp = Servant.GetServant(servant);

            var guestComp = servantComp.GetComponent<Guest>();
            if (guestComp) {
                guestComp.LogicBehavior.DisableBehavior();
                guestComp.RoutineBehavior.DisableBehavior();

                // Reverses the bone-following changes made to a bellboy's second slot during
                // conversion.
                if (servantComp.role == Servant.Role.Bellboy && servantComp.itemSlots.Count >= 2) {
                    guestComp.itemSlot.GetComponent<Spine.Unity.BoneFollower>().followBoneRotation = true;
                    guestComp.itemSlot.GetComponent<Spine.Unity.BoneFollower>().followZPosition = true;
                }

                // The item-consumer child copied at conversion goes with the Guest.
                UnityEngine.Object.Destroy(guestComp.itemReceiver.gameObject);
                UnityEngine.Object.Destroy(guestComp);

                this.servantComp = servantComp;
                StartCoroutine(ResetLogic());
            } else {
                servantComp.enabled = false;
                savedBeh[servant] = servantComp.LogicBehavior.ExternalBehavior;
                servantComp.LogicBehavior.DisableBehavior();
                servantComp.RoutineBehavior.DisableBehavior();
                UnityEngine.Object.Instantiate(referenceGuestBase.GetComponentInChildren<ItemConsumerVariant>(true).gameObject, servantComp.transform);

                guestComp = servantComp.gameObject.AddComponent<Guest>();
                
                if (servantComp.itemSlots.Count > 0) {
                    guestComp.itemSlot = servantComp.itemSlots[0];
                }

                // A bellboy with two or more slots holds guest items in its second slot. That slot
                // is detached from bone rotation and Z, placed at a fixed small Z offset and left
                // unrotated.
                if (servantComp.role == Servant.Role.Bellboy && servantComp.itemSlots.Count >= 2) {
                    guestComp.itemSlot = servantComp.itemSlots[1];
                    guestComp.itemSlot.GetComponent<Spine.Unity.BoneFollower>().followBoneRotation = false;
                    guestComp.itemSlot.GetComponent<Spine.Unity.BoneFollower>().followZPosition = false;
                    guestComp.itemSlot.localPosition = new Vector3(guestComp.itemSlot.localPosition.x, guestComp.itemSlot.localPosition.y, -0.0001f);
                    guestComp.itemSlot.transform.rotation = Quaternion.identity;
                }

                guestComp.bubblePin = servantComp.bubblePin;
                guestComp.ignoresGuestCounter = true;

                guestComp.LogicBehavior.ExternalBehavior = behavior;
            }
            
            return TaskStatus.Success;
        }
    }
}
