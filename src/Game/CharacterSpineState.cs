/*
 * Animator state behaviour that plays animationClip on track 0 of a Spine skeleton when the state
 * is entered. It uses a child SkeletonAnimation, or a child SkeletonGraphic when ui is set. For a
 * non-looping clip, OnStateUpdate counts elapsed time and sets the "EmoteEnd" trigger on the
 * Animator once the clip's duration has passed.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

namespace EvbeRo.Game
{
    public class CharacterSpineState : StateMachineBehaviour
    {
        public string animationClip;
        public bool loop;
        public bool ui;

        public float timeScale = 1f;

        private SkeletonAnimation skeletonAnimation;
        private SkeletonGraphic skeletonGraphic;
        private TrackEntry trackEntry;
        private float exitTime;
        private float t;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!loop)
            {
                // Triggers stay set until consumed, so this clears an EmoteEnd left over from an
                // earlier state before this clip's own timer starts.
                animator.ResetTrigger("EmoteEnd");
            }

            try
            {
                if (!ui)
                {
                    // The component is looked up on the first entry and then cached on this
                    // behaviour instance.
                    if (skeletonAnimation == null)
                    {
                        skeletonAnimation = animator.GetComponentInChildren<SkeletonAnimation>();
                    }

                    trackEntry = skeletonAnimation.state.SetAnimation(0, animationClip, loop);
                    if (!loop)
                    {
                        // Duration is in seconds, e.g. a 1.5 s clip sets EmoteEnd on the first
                        // update where t reaches 1.5.
                        exitTime = skeletonAnimation.state.Data.SkeletonData.FindAnimation(animationClip).Duration;
                        t = 0f;
                    }
                }
                else
                {
                    if (skeletonGraphic == null)
                    {
                        skeletonGraphic = animator.GetComponentInChildren<SkeletonGraphic>();
                    }

                    skeletonGraphic.AnimationState.SetAnimation(0, animationClip, loop);
                    if (!loop)
                    {
                        exitTime = skeletonGraphic.AnimationState.Data.SkeletonData.FindAnimation(animationClip).Duration;
                        t = 0f;
                    }
                }
            }
            catch (System.Exception e)
            {
                // Any failure here, such as a missing child component or an unknown clip name, is
                // logged. A non-looping state then falls back to a 1 s timer so EmoteEnd is still
                // set.
                Debug.LogWarning(e);
                t = 0f;
                if (!loop)
                {
                    exitTime = 1f;
                }
            }

        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!loop)
            {
                t += Time.deltaTime;
                // After exitTime is reached, t keeps growing, so the trigger is set again on every
                // later update while the state lasts.
                if (t >= exitTime)
                {
                    animator.SetTrigger("EmoteEnd");
                }
            }
        }
    }
}
