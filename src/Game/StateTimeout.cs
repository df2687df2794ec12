/*
 * Counts down time seconds from entering an animator state, then sets the EmoteEnd trigger. It
 * sets the trigger again on every later update while the state stays active.
 */
using UnityEngine;
using UnityEngine.AI;
using DG.Tweening;

namespace EvbeRo.Game
{

    public class StateTimeout : StateMachineBehaviour
    {
        public float time = 1.0f;
        private float t;

        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            t = time;
        }

        override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            t -= Time.deltaTime;

            if (t <= 0)
            {
                animator.SetTrigger("EmoteEnd");
            }
        }

    }

}
