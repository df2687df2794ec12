/*
 * Behavior-tree action that shows or hides the stage UI through its animator's IsHidden flag and
 * succeeds at once.
 */
namespace EvbeRo.Game {
    using BehaviorDesigner.Runtime;
    using BehaviorDesigner.Runtime.Tasks;
    using EvbeRo.Game.Routines;
    using EvbeRo.State;
    using EvbeRo.UI.Stage;
    using UnityEngine;

    [TaskCategory("Cutscene")]
    public class ToggleStageUI : Action {
        public bool showUI;
        [BehaviorDesigner.Runtime.Tasks.Tooltip("Skip animation")]
        public bool instantAnimation;

        public override TaskStatus OnUpdate() {
            var animator = CommonStarter<LevelController>.Instance.stageUI.GetComponent<Animator>();
            animator.SetBool("IsHidden", !showUI);
            // Instant is set to skip the transition and is otherwise reset, so a trigger left over
            // from an earlier call does not fire.
            if (instantAnimation) {
                animator.SetTrigger("Instant");
            } else {
                animator.ResetTrigger("Instant");
            }
            return TaskStatus.Success;
        }
    }
}
