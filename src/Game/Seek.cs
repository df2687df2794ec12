/*
 * Behavior tree action that walks a PersonWalker along a NavMesh path with its own motion profile
 * instead of letting the agent steer. At start the NavMeshAgent computes a path to the target, or
 * to a personal-space point near it. Once the path is ready its corners are kept and the agent is
 * disabled. Each update advances distance through acceleration, cruise and braking phases, turns
 * it into a point on the corner polyline, snaps that to the NavMesh, and updates facing and speed.
 * Pausing decelerates the walker, and a speed-changed event replans from the current distance and
 * velocity.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using UnityEngine.AI;

namespace EvbeRo.Game
{
    [TaskCategory("Unity/NavMeshAgent")]
    [TaskDescription("Go to given destination")]
    public class Seek : Action
    {
        public SharedTransform targetTransform;
        public SharedGameObject targetObject;

        private NavMeshAgent navMeshAgent;
        private Transform target;
        private PersonWalker personWalker;

        /// <summary>
        /// Path taken from the agent; it stays null until the agent's path is ready, which is how
        /// OnUpdate tells waiting from walking.
        /// </summary>
        private NavMeshPath path;

        /// <summary>
        /// Paused also marks a freshly built path whose timing is not planned yet, since the next
        /// unpaused update plans timing from it.
        /// </summary>
        private enum State
        {
            Acceleration,
            ConstantVelocity,
            Braking,
            Stopped,
            Paused
        } 
        
        private State state;

        /// <summary>
        /// Length of the path in x and y only, because Vector2.Distance drops z; walkedDistance is
        /// measured the same way.
        /// </summary>
        private float pathDistance;
        private float walkedDistance;

        /// <summary>
        /// v0 and v1 are start and peak speed. s0 is where this plan begins, and s1, s2 and s3 are
        /// the distances covered accelerating, cruising and braking.
        /// </summary>
        private float v0, v1;
        private float s0, s1, s2, s3;
        
        private float maxVelocity;
        private float acceleration;

        private float t;
        /// <summary>
        /// Durations of the three phases; t counts time within the current phase only.
        /// </summary>
        private float tAcc;
        private float tVel;
        private float tBrake;

        /// <summary>
        /// Plans a profile from the current distance and velocity that accelerates at a, may
        /// cruise, then brakes at a over the remaining distance s. Here x = s·a + v0²/2 is the peak
        /// speed squared with no cruise: accelerating over (v²−v0²)/(2a) plus braking over v²/(2a)
        /// equals s exactly when v² = x.
        /// </summary>
        private void CalculatePathTiming()
        {
            maxVelocity = personWalker.speed;
            // Acceleration is five times the walker's speed, so reaching full speed from rest
            // takes 0.2 s.
            acceleration = personWalker.speed * 5;
            
            v0 = personWalker.velocity;
            s0 = walkedDistance;
            
            float s = pathDistance - walkedDistance;
            float x = s * acceleration + v0 * v0 / 2f;
            
            // Sf^2 < V^2
            if (x < v0 * v0)
            {
                // x below v0² means the walker is already faster than the peak; speed drops
                // straight to √x, leaving only a braking phase. Example: a 5, s 1, v0 4 gives x 13
                // < 16, so v1 ≈ 3.61.
                v1 = Mathf.Sqrt(x);
                v0 = v1;
                personWalker.velocity = v0;
                s2 = 0;
                tVel = 0;
            }
            // Sany > Vmax^2
            else if (x > maxVelocity * maxVelocity)
            {
                // The peak is above the cap, so the plan accelerates to maxVelocity, brakes from
                // it and cruises over the rest. Example: speed 2 (a 10), v0 0, s 5 gives x 50 > 4,
                // legs of 0.2 each, s2 4.6 and tVel 2.3 s.
                v1 = maxVelocity;
                s2 = s - (2f * v1 * v1 - v0 * v0) / (2f * acceleration);
                tVel = s2 / v1;
            }
            else
            {
                // The peak √x stays under the cap, so acceleration runs straight into braking with
                // no cruise.
                v1 = Mathf.Sqrt(x);
                s2 = 0;
                tVel = 0;
            }
            
            // Phase times and distances follow from constant acceleration to v1 and constant
            // braking from v1 to zero.
            tAcc = (v1 - v0) / acceleration;
            s1 = v0 * tAcc + acceleration * tAcc * tAcc / 2f;

            tBrake = v1 / acceleration;
            s3 = v1 * tBrake - acceleration * tBrake * tBrake / 2f;
            
            t = 0;
            state = State.Acceleration;
        }

        /// <summary>
        /// Advances the phase clock by time seconds and returns the total distance from the path
        /// start. Each phase uses as much of time as fits, and any leftover flows into the next
        /// phase within the same call. personWalker.velocity is stepped to match.
        /// </summary>
        private float CalculateDistanceWalked(float time)
        {
            float s = 0;
            
            if (state == State.Acceleration)
            {
                float d = time;
                t += d;
                // Distance under constant acceleration, measured from where this plan began.
                s = s0 + v0 * t + acceleration * t * t / 2f;
                if (t >= tAcc)
                {
                    // Only the part of the step that fits before tAcc is charged here; with tAcc
                    // 0.2, t 0.15 and a 0.1 s step, 0.05 s is used and 0.05 s passes on.
                    d -= t - tAcc;
                    t = 0;
                    s = s0 + s1;
                    state = tVel > 0 ? State.ConstantVelocity : State.Braking;
                }
                time -= d;
                personWalker.velocity += acceleration * d;
            }

            if (state == State.ConstantVelocity)
            {
                float d = time;
                t += d;
                s = s0 + s1 + v1 * t;
                if (t >= tVel)
                {
                    d -= t - tVel;
                    t = 0;
                    s = s0 + s1 + s2;
                    state = State.Braking;
                }
                time -= d;
                personWalker.velocity = v1;
            }

            if (state == State.Braking)
            {
                float d = time;
                t += d;
                // Braking from v1; s3 is this same expression at t = tBrake.
                s = s0 + s1 + s2 + v1 * t - acceleration * t * t / 2f;
                if (t >= tBrake)
                {
                    d -= t - tBrake;
                    s = s0 + s1 + s2 + s3;
                    t = 0;
                    state = State.Stopped;
                }
                time -= d;
                personWalker.velocity -= acceleration * d;
            }
            
            return s;
        } 
        
        /// <summary>
        /// Maps a distance to a point by walking the corners segment by segment and interpolating
        /// inside the segment that holds it; reaching the full length also sets Stopped. Example:
        /// corners at x 0, 3 and 7 with distance 5 gives 2/4 of the second segment, x 5.
        /// </summary>
        private Vector3 GetPathPosition(float distance)
        {
            if (distance >= pathDistance)
            {
                state = State.Stopped;
                return path.corners[path.corners.Length - 1];
            }
            
            var s = distance;
            for (int i = 1; i < path.corners.Length; i++)
            {
                float segmentDistance = Vector2.Distance(path.corners[i], path.corners[i - 1]);
                if (segmentDistance >= s)
                {
                    return Vector3.Lerp(path.corners[i - 1], path.corners[i], s / segmentDistance);
                }
                s -= segmentDistance;
            }
            
            return path.corners[path.corners.Length - 1];
        }

        /// <summary>
        /// Handler for speed-changed; it replans only while walking, because a paused walker
        /// replans on resume anyway.
        /// </summary>
        private void OnSpeedChanged()
        {
            if (state != State.Paused && state != State.Stopped)
                CalculatePathTiming();
        }
        
        public override void OnStart()
        {
            navMeshAgent = GetComponent<NavMeshAgent>();
            target = targetTransform.Value ?? targetObject.Value.transform;

            // A PersonalSpace on the target swaps in its point closest to this walker as the real
            // goal.
            var ps = target.GetComponent<PersonalSpace>();
            if (ps)
                target = ps.GetClosestPointTo(transform);

            personWalker = GetComponent<PersonWalker>();
            navMeshAgent.enabled = true;
            path = null;
            // Warp puts the freshly enabled agent where the transform is, since Seek moves the
            // transform directly while the agent is off.
            navMeshAgent.Warp(transform.position);
            navMeshAgent.SetDestination(target.position);

            personWalker.behaviorTree.RegisterEvent("speed-changed", OnSpeedChanged);
        }

        public override TaskStatus OnUpdate()
        {
            // Fails when the agent is missing, or when it was disabled before any path was taken
            // from it.
            if (navMeshAgent == null || (!navMeshAgent.enabled && path == null))
            {
                return TaskStatus.Failure;
            }

            if (path == null)
            {
                if (navMeshAgent.pathPending)
                {
                    return TaskStatus.Running;
                }
                
                // A partial path is rerouted to a random destination only when the walker supplies
                // rerollOnPartial; the task keeps running while the new path is computed.
                if (navMeshAgent.path.status == NavMeshPathStatus.PathPartial && personWalker.rerollOnPartial != null)
                {
                    Debug.Log("Partial path: " + gameObject.name);
                    target = personWalker.SetRandomDestination(personWalker.rerollOnPartial);
                    navMeshAgent.SetDestination(target.position);
                    return TaskStatus.Running;
                }

                path = navMeshAgent.path;
                // The agent is switched off from here on so that only this task moves the
                // transform.
                navMeshAgent.enabled = false;

                // Fewer than two corners means there is nothing to walk.
                if (path.corners.Length < 2)
                {
                    return TaskStatus.Success;
                }
                
                walkedDistance = 0;
                pathDistance = 0;
                // Paused makes the first walking update call CalculatePathTiming.
                state = State.Paused;

                for (int i = 1; i < path.corners.Length; i++)
                {
                    pathDistance += Vector2.Distance(path.corners[i], path.corners[i - 1]);
                }
            }

            navMeshAgent.speed = personWalker.isPaused ? 0 : personWalker.speed;
            
            if (path != null)
            {
                Vector3 previous = transform.position;
                Vector3 next;
                if (personWalker.isPaused)
                {
                    // While paused the walker coasts: it moves at its velocity while velocity
                    // falls by the acceleration each second down to zero, and the profile is
                    // replanned on resume.
                    state = State.Paused;
                    walkedDistance += personWalker.velocity * Time.deltaTime;
                    personWalker.velocity = Mathf.Max(0, personWalker.velocity - acceleration * Time.deltaTime);
                    next = GetPathPosition(walkedDistance);
                }
                else
                {
                    if (state == State.Paused)
                    {
                        CalculatePathTiming();
                    }
                    
                    walkedDistance = CalculateDistanceWalked(Time.deltaTime);
                    next = GetPathPosition(walkedDistance);
                }
                
                NavMeshHit sample;
                // Snaps the point to the NavMesh within 1 unit, and keeps the raw point when no
                // sample is found.
                if (NavMesh.SamplePosition(next, out sample, 1f, navMeshAgent.areaMask))
                {
                    next = sample.position;
                }
                transform.position = next;

                var delta = (next - previous).normalized;
                // Reported speed is velocity times the squared length of the direction's x,y part,
                // so movement only in z reports zero.
                personWalker.CurrentSpeed = Mathf.Abs(personWalker.velocity * (new Vector2(delta.x, delta.y)).sqrMagnitude);

                // Facing changes only on horizontal movement, so purely vertical steps keep the
                // last facing.
                if (delta.x != 0)
                {
                    personWalker.Face(delta.x < 0);
                }
            }
            
            // Succeeds once braking or GetPathPosition has set Stopped.
            return state != State.Stopped ? TaskStatus.Running : TaskStatus.Success;
        }

        public override void OnEnd()
        {
            base.OnEnd();

            // The agent is synced to the final position and left disabled, and CurrentSpeed is
            // reset to 0.
            navMeshAgent.Warp(transform.position);
            navMeshAgent.enabled = false;

            personWalker.behaviorTree.UnregisterEvent("speed-changed", OnSpeedChanged);
            personWalker.CurrentSpeed = 0;
        }
    }
}
