/*
 * Behavior tree action that gives the agent's Guest a random unowned Suite, optionally only of
 * listed types. It plays an angry emote when the guest already has a suite or none fit, and it
 * always succeeds.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace EvbeRo.Game
{
    [TaskCategory("Calvelia")]
    [TaskDescription("Instant move in - no reception interaction, no likes gained, nothing. It is your turf now!")]
    public class InstantMoveIn : Action
    {
        [BehaviorDesigner.Runtime.Tasks.Tooltip("OPTIONAL: list of suitable suites to pick from. Have to type suite type name in LETTERS because Behaviors inspector is crap")]
        public List<SuiteType> suitable;

        public override TaskStatus OnUpdate()
        {
            Guest guest = GetComponent<Guest>();
            // Scans every Suite in the scene on each update and keeps those with no Owner.
            var suites = System.Array.FindAll(Object.FindObjectsOfType<Suite>(), suite => !suite.Owner);
            // An empty list means any suite type qualifies.
            if (suitable.Count > 0)
                suites = System.Array.FindAll(suites, suite => suitable.Contains(suite.type));
            if (guest.suite == null && suites.Length > 0)
            {
                // Random.Range with int bounds excludes the upper bound, so any index from 0 to
                // Length-1 may be picked.
                guest.suite = suites[Random.Range(0, suites.Length)];
            }
            else
            {
                guest.PlayEmote(Character.Emote.Angry);
            }
            return TaskStatus.Success;
        }
    }
}
