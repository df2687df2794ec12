/*
 * Animator state behavior that mirrors the Animator's Items integer onto Spine track 1: one item
 * plays the one-hand clip, two play the two-hands clip, and any other count fades the track out.
 * It restarts the track only when the count changes, except on entering the state, which always
 * redraws.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

namespace EvbeRo.Game
{
    public class ServantHandState : StateMachineBehaviour
    {
        public string oneHandClip;
        public string twoHandsClip;
        SkeletonAnimation skeletonAnimation;
        int paramHash;
        /// <summary>
        /// Last count drawn, compared on each update so the looping clips do not restart every
        /// frame.
        /// </summary>
        int prevItems;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (skeletonAnimation == null)
                skeletonAnimation = animator.GetComponentInChildren<SkeletonAnimation>();
            paramHash = Animator.StringToHash("Items");
            UpdateHands(animator.GetInteger(paramHash), true);
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            UpdateHands(animator.GetInteger(paramHash), false);
        }

        protected void UpdateHands(int items, bool forceRedraw = false)
        {
            if (items != prevItems || forceRedraw) {
                if (items == 1) {
                    skeletonAnimation.state.SetAnimation(1, oneHandClip, true);
                } else if (items == 2) {
                    skeletonAnimation.state.SetAnimation(1, twoHandsClip, true);
                } else {
                    skeletonAnimation.state.SetEmptyAnimation(1, 0.1f);
                }
            }
            prevItems = items;
        }
    }

}
