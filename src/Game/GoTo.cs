/*
 * Behavior tree action that starts a PersonWalker's movement tree towards a destination and plans
 * lift hops between floors. OnStart resolves the destination, tells the walker where to go and
 * writes self, target floor and target transform into the walker's tree. When the target floor
 * differs from the current one, it builds a floor route and hooks PlanNextLift to the tree's
 * plan-next-lift event, which fills in the next floor and lift stop variables. OnEnd removes that
 * handler and disables the tree if it did not complete.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace EvbeRo.Game
{
    [TaskCategory("Calvelia")]
    [TaskDescription("Complex GoTo action which operates movement tree")]
    public class GoTo : TargetedBehavior
    {
        public SharedTransform target;
        public SharedGameObject targetObject;
        public string tag;

        private PersonWalker personWalker;
        
        private Floor[] floorRoute;
        /// <summary>
        /// Index of the next floor in floorRoute that PlanNextLift will hand out; reset to 0 on
        /// each multi-floor start.
        /// </summary>
        private int routeIndex;

        public override void OnStart()
        {
            if (!personWalker)
                personWalker = GetComponent<PersonWalker>();

            if (!personWalker)
            {
                Debug.LogError(gameObject.name + " is missing a PersonWalker component required for GoTo task!");
                return;
            }
            
            // The tree driven through the base class is the walker's own movement tree, assigned
            // before base.OnStart runs.
            behavior = personWalker.behaviorTree;

            // Priority: explicit transform, then the shared object's transform, then a Waypoint
            // looked up by tag.
            Transform destination = target.Value ? target.Value : 
                targetObject.Value ? targetObject.Value.transform : null;
            
            if (destination == null)
            {
                Waypoint waypoint = Waypoint.Get(tag);
                destination = waypoint ? waypoint.transform : null;
            }

            if (destination == null)
            {
                Debug.LogWarning(gameObject.name + " GoTo: empty target!");
            }

            // With this cleared, Seek does not reroute a partial path to a random spot during this
            // trip.
            personWalker.rerollOnPartial = null;
            personWalker.SetDestination(destination, out Floor targetFloor);

            behavior.SetVariableValue("self", gameObject);
            // Set on every start, including same-floor trips.
            behavior.SetVariableValue("targetFloor", targetFloor.transform);
            behavior.SetVariableValue("targetTransform", destination);

            // Compares against the walker's shared floor variable; on the same floor no route is
            // built and no lift handler is registered.
            if (targetFloor.transform != personWalker.floor.Value)
            {
                floorRoute = personWalker.currentFloor.GetRouteTo(targetFloor);
                if (floorRoute == null)
                {
                    Debug.LogWarning("Failed to find path from " + personWalker.currentFloor.name + " to " + targetFloor.name + ". Check lifts!");
                    // With no route found, a one-entry route straight to the target floor is used
                    // so PlanNextLift still has an entry to hand out.
                    floorRoute = new[] {targetFloor};
                }

                routeIndex = 0;
                
                // Each plan-next-lift event raised on the movement tree consumes one route entry
                // through PlanNextLift.
                behavior.RegisterEvent("plan-next-lift", PlanNextLift);
            }

            base.OnStart();
        }

        public void PlanNextLift()
        {
            // Post-increment reads the current entry and then advances, so a route [A, B] yields A
            // on the first call and B on the second.
            personWalker.targetFloor = floorRoute[routeIndex++];
            
            // Prefers the stop GetClosestLiftTo returns for the next floor and walker position; if
            // that is null, takes the first LiftStop among the current floor's children.
            LiftStop liftStop = personWalker.currentFloor.GetClosestLiftTo(personWalker.targetFloor, personWalker.transform.position);
            if (liftStop == null)
            {
                liftStop = personWalker.currentFloor.GetComponentInChildren<LiftStop>();
            }
            
            // Four tree variables describe the chosen stop: its queue point, the stop object, the
            // stop transform and its hall transform.
            behavior.SetVariableValue("queuePoint", liftStop.queuePoint.transform);
            behavior.SetVariableValue("liftStop", liftStop.gameObject);
            behavior.SetVariableValue("liftRoom", liftStop.transform);
            behavior.SetVariableValue("queueRoom", liftStop.hall.transform);
        }

        public override void OnEnd()
        {
            base.OnEnd();
            
            // Unregistered on every end, including same-floor trips where OnStart never registered
            // it.
            behavior.UnregisterEvent("plan-next-lift", PlanNextLift);

            // When the task ends before the movement tree completed, the tree is disabled so the
            // walker stops following it.
            if (!behaviorComplete)
            {
                behavior.DisableBehavior();
            }
        }
    }
}
