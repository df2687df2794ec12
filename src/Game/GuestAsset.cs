/*
 * Spawns a guest from the shared guest base in HotelConfig, puts this asset's visual under it, and
 * wires the visual's bubble pin, animator and item slot into the Guest and PersonWalker
 * components. For Spine visuals with several skins, it deals skins from a shuffled deck kept per
 * visual name, so each dealt skin is used once before the deck is refilled.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Spine;

namespace EvbeRo.Game
{
    [CreateAssetMenu(fileName = "New Guest", menuName = "Hotel/Guest", order = 1)]
    public class GuestAsset : GuestAssetBase
    {
        public float walkingSpeed = 3.0f;
        public GameObject guestVisual;
        /// <summary>
        /// Lives on the asset, so decks persist across every spawn from this asset.
        /// </summary>
        Dictionary<string, Queue<string>> skinsDeck = new Dictionary<string, Queue<string>>();

        public override GameObject SpawnGuest(Vector3 position)
        {
            var instance = GameObject.Instantiate(HotelConfig.Instance.guestBase, position, Quaternion.identity);
            instance.name = name;

            var personWalker = instance.GetComponent<PersonWalker>();
            personWalker.speed = walkingSpeed;
            var visual = GameObject.Instantiate(guestVisual, position, Quaternion.identity, instance.transform);
            var guest = instance.GetComponent<Guest>();
            var bubblePin = visual.transform.Find("BubblePin");
            if (bubblePin)
            {
                guest.bubblePin = bubblePin;
            }
            var animator = visual.GetComponent<Animator>();
            if (animator)
            {
                // One animator drives both the guest's emotes and the walker's Speed parameter.
                guest.animator = personWalker.characterAnimator = animator;
                guest.itemSlot = animator.transform.Find("itemSlot");
            }

            var anim = visual.GetComponent<Spine.Unity.SkeletonAnimation>();
            if(anim != null)
            {

                var skins = anim.SkeletonDataAsset.GetSkeletonData(true).Skins;
                // With a single skin there is nothing to choose, so the skeleton keeps its current
                // skin.
                if (skins.Count > 1)
                {
                    if (!skinsDeck.ContainsKey(visual.name))
                    {
                        skinsDeck[visual.name] = new Queue<string>();
                    }

                    if (skinsDeck[visual.name].Count == 0)
                    {
                        System.Random rnd = new System.Random();

                        // Drops the first skin in the list and shuffles the rest by random sort
                        // keys; with skins [s0, a, b, c] the deck holds a, b and c in random
                        // order. Skins named default are still filtered out here.
                        foreach (var sk in skins.ToArray().Skip(1).Take(skins.Count - 1).OrderBy(x => rnd.Next()).ToArray())
                        {
                            if (sk.Name != "default")
                            {
                                skinsDeck[visual.name].Enqueue(sk.Name);
                            }
                        }
                    }
                   

                    anim.skeleton.SetSkin(skinsDeck[visual.name].Dequeue());
                }
            }

            return instance;
        }

        public override GuestAssetBase Determine()
        {
            return this;
        }
    }
}
