/*
 * Moves a character through a glider ride. StrapMe records the pilot. The timed interaction starts
 * only when a pilot is recorded and not yet flying. A successful interaction, or a direct Launch,
 * sends "glider-ready" to the pilot's behavior tree. Launch also turns off the pilot's
 * NavMeshAgent, parents the pilot to the glider, shows the straps and plays the legacy Animation.
 * Land undoes these steps, sends "glider-landed" and returns the pilot to this station's parent.
 * The pilot and isFlying fields carry the state between these calls, so Land needs a pilot set
 * beforehand.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;

namespace EvbeRo.Game
{
    public class GliderStation : TimedInteractable
    {
        public GameObject glider;
        public GameObject straps;
        public Transform prePad;

        private GameObject pilot;
        private bool isFlying;

        public void Launch(GameObject pilot)
        {
            this.pilot = pilot;
            isFlying = true;

            // Temporarily disable NavMeshAgent
            var nma = pilot.GetComponent<NavMeshAgent>();
            if (nma)
            {
                // With the agent off, the parenting below controls the pilot's position instead of
                // navigation.
                nma.enabled = false;
            }

            // Parent pilot to the glider
            pilot.transform.parent = glider.transform;
            // A zero local position puts the pilot at the glider's origin, so it moves with the
            // glider while the animation plays.
            pilot.transform.localPosition = Vector3.zero;

            // Fasten the straps
            straps.SetActive(true);

            // Call AI behavior
            var character = pilot.GetComponent<Character>();
            character.RoutineBehavior.SendEvent("glider-ready");

            // Play animation
            GetComponent<Animation>().Play();
        }

        public void Land()
        {
            // Look mommy, it's legacy!
            GetComponent<Animation>().Stop();

            // Unpack the pilot
            straps.SetActive(false);

            isFlying = false;

            // Enable NavMeshAgent back
            var nma = pilot.GetComponent<NavMeshAgent>();
            if (nma)
            {
                nma.enabled = true;
            }

            // Notify the AI of landing, take away the pilot
            var character = pilot.GetComponent<Character>();
            character.RoutineBehavior.SendEvent("glider-landed");
            // The local character reference still holds the component, so reparenting works after
            // the field is cleared; the pilot goes under the station's parent, not the scene root.
            pilot = null;
            character.transform.parent = transform.parent;
        }


        public void StrapMe(GameObject pilot)
        {
            this.pilot = pilot;
        }

        public override bool OnStart(Servant servant)
        {
            // The base check must pass first; after that, a start also needs a recorded pilot and
            // no flight in progress.
            if (!base.OnStart(servant))
            {
                return false;
            }

            // Has a pilot? Has not launched yet?
            return pilot && !isFlying;
        }

        public override void OnEnd(Servant servant, TaskStatus status)
        {
            if (status == TaskStatus.Success)
            {
                // Notify the pilot's AI
                var character = pilot.GetComponent<Character>();
                character.RoutineBehavior.SendEvent("glider-ready");
                // Setting isFlying here makes OnStart refuse new interactions until Land clears
                // it.
                isFlying = true;
            }

            base.OnEnd(servant, status);
        }
    }
}
