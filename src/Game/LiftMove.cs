/*
 * Behavior tree action that moves a lift one floor in its current direction. OnStart advances
 * currentFloor, publishes the new stop in currentStop, and parents passengers to the lift with
 * their NavMeshAgents disabled. OnUpdate lerps the lift between the two stop positions over
 * moveTime seconds.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using UnityEngine.AI;

namespace EvbeRo.Game 
{
    public class LiftMove : Action
    {
        private LiftController lift;

        public SharedTransform currentStop;
        
        private Transform prevStop, nextStop;

        private float time, t;

        public override void OnStart() 
        {
            lift = GetComponent<LiftController>();
            
            time = lift.moveTime;

            prevStop = lift.floors[lift.currentFloor].transform;
            // direction is added to the floor index, so a stop must exist at the resulting index
            // in floors.
            lift.currentFloor += lift.direction;
            currentStop.Value = nextStop = lift.floors[lift.currentFloor].transform;

            foreach (var pas in lift.passengers)
            {
                pas.transform.parent = lift.transform;
                pas.GetComponent<NavMeshAgent>().enabled = false;
            }

            t = 0;
        }

        public override TaskStatus OnUpdate()
        {
            t += Time.deltaTime;

            // Lerp clamps t/time to 1, so the last frame lands exactly on the next stop; with
            // moveTime 2 s, t 0.5 s puts the lift a quarter of the way.
            lift.transform.position = Vector3.Lerp(prevStop.transform.position, nextStop.transform.position, t / time);

            if (t >= time)
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Running;
        }
    }
}
