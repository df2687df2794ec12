/*
 * Behavior tree action that runs a Servant's current Interactable through its start, update and
 * end hooks while driving the operating animation. OnStart takes the servant's CurrentTask and
 * records whether its OnStart refused. OnUpdate then fails at once or returns the interactable's
 * own status. OnEnd stops the animation, reports the final status to the TaskQueue for the servant
 * role before calling the interactable's OnEnd, and clears CurrentTask.
 */
using System.Collections;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace EvbeRo.Game
{
    [TaskCategory("Calvelia")]
    [TaskDescription("Operate an interactable object")]
    public class Interact : Action
    {
        public BehaviorDesigner.Runtime.SharedGameObject target;

        private Interactable interactable;
        private Servant servant;
        private TaskStatus status;
        private Animator animator;

        private bool failStart;

        public override void OnStart()
        {
            servant = GetComponent<Servant>();
            status = TaskStatus.Running;
            interactable = servant.CurrentTask;
            // A false return from the interactable's OnStart is remembered, so the next update
            // fails without calling its OnUpdate.
            failStart = !interactable.OnStart(servant);
            if (!animator)
                animator = servant.GetComponentInChildren<Animator>();
            if (!failStart)
            {
                // Clears a stop trigger left from an earlier run so it cannot cancel the new
                // operating animation straight away.
                animator.ResetTrigger("OperatingOff");
                // Instant interactables skip the operating animation.
                if (!interactable.IsInstant())
                    animator.SetTrigger(Character.Emote.Operating.ToString());
            }
        }

        public override TaskStatus OnUpdate()
        {
            status = failStart ? TaskStatus.Failure : interactable.OnUpdate(servant);
            return status;
        }

        public override void OnEnd()
        {
            animator.SetTrigger("OperatingOff");
            // The queue hears of the end before the interactable's OnEnd runs, with the last
            // update's status, or Running if the task ended before any update.
            TaskQueue.GetInstance(interactable.servantRole).OnTaskEnded.Invoke(interactable, servant, status);
            interactable.OnEnd(servant, status);
            servant.CurrentTask = null;
        }

        /// <summary>
        /// Sets the timer animation's speed to 1/time, so time 2 gives speed 0.5 and a one-second
        /// clip lasts 2 seconds. It uses servant.timer or else a child named timer, and hides the
        /// object when playback ends.
        /// </summary>
        private void StartTimer(Servant servant, float time)
        {
            var timerObject = servant.timer;
            if (timerObject == null)
            {
                var child = servant.transform.Find("timer");
                if (child == null)
                    return;
                else
                    timerObject = child.gameObject;
            }
            var timer = timerObject.GetComponent<Animation>();
            if (timer == null)
                return;
            timerObject.transform.localScale = servant.transform.localScale;
            timerObject.SetActive(true);
            timer[timer.clip.name].speed = 1f / time;
            timer.Play();
            StartCoroutine(WaitingForTimer(timer, timerObject));
        }

        /// <summary>
        /// Polls once per frame until the clip stops playing, then deactivates the timer object.
        /// </summary>
        private IEnumerator WaitingForTimer(Animation anim, GameObject timer)
        {
            while (anim.IsPlaying(anim.clip.name))
            {
                yield return null;
            }
            timer.gameObject.SetActive(false);
        }
    }
}
