/*
 * While its animator state is active, hides every item slot of the parent Servant and fades Spine
 * track 1 out over 0.1 seconds; on exit, shows the slots again.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

namespace EvbeRo.Game
{
    public class ServantHideHands : StateMachineBehaviour
    {
        Servant servant;
        SkeletonAnimation skeletonAnimation;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (skeletonAnimation == null)
                skeletonAnimation = animator.GetComponentInChildren<SkeletonAnimation>();
            // Both lookups are cached on first entry, and OnStateExit uses the servant found here.
            if (servant == null)
                servant = animator.transform.GetComponentInParent<Servant>();
            for (int i = 0; i < servant.itemSlots.Count; i++) {
                servant.itemSlots[i].gameObject.SetActive(false);
            }
            skeletonAnimation.state.SetEmptyAnimation(1, 0.1f);
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            for (int i = 0; i < servant.itemSlots.Count; i++) {
                servant.itemSlots[i].gameObject.SetActive(true);
            }
        }
    }

}
