/*
 * On entering its animator state, finds and caches a SpeedBooster in the animator's parents and
 * activates its heels; if none is found, nothing happens.
 */
using UnityEngine;

namespace EvbeRo.Game
{

    public class SuperBellboyState : StateMachineBehaviour
    {
        SpeedBooster speedBooster;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (speedBooster == null)
                speedBooster = animator.GetComponentInParent<SpeedBooster>();
            if (speedBooster != null)
                speedBooster.ActivateHeels();
        }
    }
}
