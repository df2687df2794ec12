/*
 * Finds the object's Logic and Routine behavior trees by name in Awake, passes the object itself
 * to the logic tree in Start, forwards named events to both trees and turns emotes into animator
 * triggers. Awake has to run first, since Start and the event path use the trees it found.
 */
using System;
using UnityEngine;
using UnityEngine.AI;
using EvbeRo.Events;
using EvbeRo.UI;
using Spine;
using Spine.Unity;
using Spine.Unity.AnimationTools;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;

namespace EvbeRo.Game
{
    public class Character : MonoBehaviour
    {
        public Behavior LogicBehavior { get; protected set; }
        public Behavior RoutineBehavior { get; protected set; }
        protected PersonWalker personWalker;
        public Animator animator;
        public Transform bubblePin;

        protected void Awake()
        {
            // Find behavior trees
            var trees = GetComponents<Behavior>();
            // Array.Find yields null when no tree has that name.
            LogicBehavior = Array.Find(trees, (tree) => { return tree.BehaviorName == "Logic"; });
            RoutineBehavior = Array.Find(trees, (tree) => { return tree.BehaviorName == "Routine"; });

            personWalker = GetComponent<PersonWalker>();
            animator = GetComponentInChildren<Animator>();
        }

        protected void Start()
        {
            LogicBehavior.SetVariableValue("self", gameObject);
        }

        public void SendBehaviorEvent(string id)
        {
            Debug.Log(id);
            RoutineBehavior.SendEvent(id);
            LogicBehavior.SendEvent(id);
        }

        public enum Emote { Happy, Angry, Newspaper, Operating, Receive, Bow, SitDown, StandUp }

        public void PlayEmote(Emote em)
        {
            // The enum member's name is the trigger, so the animator needs a trigger with that
            // exact name, such as SitDown.
            animator.SetTrigger(em.ToString());
        }
    }
}
