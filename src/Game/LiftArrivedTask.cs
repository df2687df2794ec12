/*
 * Behavior tree action for a lift that has reached a stop. It moves every passenger onto that
 * floor, releases those whose target floor it is, and deactivates the stop's door object. It then
 * waits until all leavers are out and the queue has boarded. Arrivals and boardings come from
 * person-entered and person-exited events on the lift's own tree. Once arrived is empty, queued
 * walkers get a single lift-ready event. The task succeeds when both are empty and more than
 * minTime has passed, or at once when there was nobody to serve.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace EvbeRo.Game
{
    public class LiftArrivedTask : Action
    {
        public SharedTransform currentStop;
        
        private LiftController lift;

        private LiftStop liftStop;
        
        /// <summary>
        /// Walkers still due to step out at this stop; walkers entering who were not queued here
        /// are added too.
        /// </summary>
        private HashSet<PersonWalker> arrived = new HashSet<PersonWalker>();

        private bool skip, emitReady;

        private float t;
        /// <summary>
        /// Minimum seconds the lift waits at a served stop, even if everyone is done sooner.
        /// </summary>
        private float minTime = 1f;
        
        public override void OnStart()
        {
            lift = GetComponent<LiftController>();
            liftStop = currentStop.Value.GetComponent<LiftStop>();
            
            var floor = liftStop.GetComponentInParent<Floor>();
            
            t = 0;
            arrived.Clear();
            foreach (var pas in lift.passengers)
            {
                // Snaps each passenger to the floor's height, keeping x and z, before switching
                // their floor.
                pas.transform.position = new Vector3(
                    pas.transform.position.x,
                    floor.transform.position.y,
                    pas.transform.position.z
                );
                
                pas.ChangeFloor(floor);
                
                // Only passengers whose target is this floor get lift-arrived and are reparented
                // from the lift to the lift's parent.
                if (pas.targetFloor == floor)
                {
                    arrived.Add(pas);
                    pas.behaviorTree.SendEvent("lift-arrived");
                    pas.transform.parent = lift.transform.parent;
                }
            }

            // With nothing to unload or load, the door object stays active and the task succeeds
            // on the first update without waiting minTime.
            skip = arrived.Count == 0 && liftStop.queue.Count == 0;
            
            emitReady = true;

            if (!skip)
            {
                liftStop.door.SetActive(false);
            }

            var bt = GetComponent<BehaviorTree>();
            bt.RegisterEvent<PersonWalker>("person-entered", OnPersonEntered);
            bt.RegisterEvent<PersonWalker>("person-exited", OnPersonExited);
        }

        public override TaskStatus OnUpdate()
        {
            t += Time.deltaTime;
            
            // Boarding waits for every leaver: lift-ready goes out only once arrived empties, and
            // emitReady limits it to one broadcast per stop.
            if (emitReady && arrived.Count == 0)
            {
                emitReady = false;
                liftStop.sendThemIn = true;

                foreach (var waiting in liftStop.queue)
                {
                    waiting.behaviorTree.SendEvent("lift-ready");
                }
            }
            
            // Example: one leaver exits after 0.4 s and the queue is empty, so the task keeps
            // running until t passes 1 s.
            return skip || (arrived.Count == 0 && liftStop.queue.Count == 0 && t > minTime) ? TaskStatus.Success : TaskStatus.Running;
        }

        public void OnPersonEntered(PersonWalker person)
        {
            // A queued walker entering counts as boarded and leaves the queue; anyone else goes
            // into arrived and must exit before the task can finish.
            if (liftStop.queue.Contains(person))
            {
                liftStop.queue.Remove(person);
            }
            else
            {
                arrived.Add(person);
            }
        }

        public void OnPersonExited(PersonWalker person)
        {
            arrived.Remove(person);
        }

        public override void OnEnd()
        {
            liftStop.sendThemIn = false;
            // Reads the stop from currentStop again rather than the cached liftStop and
            // reactivates that stop's door object.
            currentStop.Value.GetComponent<LiftStop>().door.SetActive(true);
            
            var bt = GetComponent<BehaviorTree>();
            bt.UnregisterEvent<PersonWalker>("person-entered", OnPersonEntered);
            bt.UnregisterEvent<PersonWalker>("person-exited", OnPersonExited);
        }
    }
}
