/*
 * Behavior-tree action that shows a localized speech bubble over the owning character and finishes
 * once that bubble is inactive. OnStart gets a pooled bubble from the shared BarkController. A
 * positive time makes OnUpdate hide the bubble after that many unscaled seconds. Zero or less
 * makes it tap-to-hide and pauses the stage timer until OnEnd releases it. OnEnd also hides a
 * timed bubble whose time has not run out.
 */
namespace EvbeRo.Game {
    using BehaviorDesigner.Runtime;
    using BehaviorDesigner.Runtime.Tasks;
    using EvbeRo.UI;
    using EvbeRo.UI.Stage;
    using State;
    using UnityEngine;

    [TaskCategory("Cutscene")]
    public class Bark : Action {
        [Routines.BDMultiline]
        public string text = "";

        public float time = 0;

        public bool pause = true;

        public bool allowOffscreen = false;

        protected BarkBubble bubble;

        protected float t;
        private bool hideOnEnd;

        public override void OnStart() {
            var character = GetComponent<Character>();

            // Pins the bubble to the character's bubblePin when one is set, otherwise to this
            // task's transform; time <= 0 is passed as tapToHide.
            bubble = MonobehSingleton<BarkController>.Instance.Play(
                (character && character.bubblePin) ? character.bubblePin : transform,
                StateController<LocaleController>.Instance.Trans(text),
                pause,
                time <= 0);

            bubble.allowOffscreen = allowOffscreen; 
            
            t = 0;
            hideOnEnd = time > 0f;
            if (time <= 0f) {
                if (CommonStarter<LevelController>.Instance.stageUI) {
                    var timer = CommonStarter<LevelController>.Instance.stageUI.GetComponentInChildren<StageTimer>();
                    if (timer) {
                        timer.PauseBy(MonobehSingleton<BarkController>.Instance);
                    }
                }
            }
        }

        public override TaskStatus OnUpdate() {
            if (time > 0) {
                // Unscaled, so a bark that pauses the game still hides in time.
                t += Time.unscaledDeltaTime;

                if (t >= time) {
                    bubble.Hide();
                    hideOnEnd = false;
                }
            }

            // Hide only sets an animator trigger, so the task keeps running until the bubble's
            // GameObject is actually inactive.
            if (!bubble.gameObject.activeSelf) {
                return TaskStatus.Success;
            }

            return TaskStatus.Running;
        }

        public override void OnEnd() {
            
            // Matches the PauseBy in OnStart, keyed by the same BarkController instance, so the
            // stage timer resumes.
            if (time <= 0f) {
                if (CommonStarter<LevelController>.Instance.stageUI) {
                    var timer = CommonStarter<LevelController>.Instance.stageUI.GetComponentInChildren<StageTimer>();
                    if (timer) {
                        timer.UnpauseBy(MonobehSingleton<BarkController>.Instance);
                    }
                }
                
            }

            if (hideOnEnd) {
                bubble.Hide();
            }
        }
    }
}
