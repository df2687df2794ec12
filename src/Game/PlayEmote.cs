/*
 * Behavior tree action that fires an animator trigger named after an emote. An instant action
 * succeeds on its first update. Otherwise it keeps running until the owner tree raises emote-end
 * for this same emote, and it fires EmoteEnd if it ends before that.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace EvbeRo.Game
{
    [TaskCategory("Calvelia")]
    [TaskDescription("Set current order state, only usable from guest routine trees")]
    public class PlayEmote : Action
    {
        public Character.Emote emote;
        public bool instantAction = false;
        private Animator animator;

        private bool triggerSet;
        private bool complete;

        public override void OnStart()
        {
            if (!animator)
                animator = transform.GetComponentInChildren<Animator>();
            triggerSet = false;
            complete = instantAction;
            if (!instantAction)
            {
                // Only waiting actions listen for emote-end; OnEnd removes the handler under the
                // same condition.
                Owner.RegisterEvent<Character.Emote>("emote-end", OnEmoteEnd);
            }
        }

        public override TaskStatus OnUpdate()
        {
            if (!triggerSet)
            {
                // The trigger is set once, on the first update rather than in OnStart.
                animator.SetTrigger(emote.ToString());
                triggerSet = true;
            }
            return complete ? TaskStatus.Success : TaskStatus.Running;
        }

        public override void OnEnd()
        {
            if (!complete)
            {
                animator.SetTrigger("EmoteEnd");
            }

            if (!instantAction)
            {
                Owner.UnregisterEvent<Character.Emote>("emote-end", OnEmoteEnd);
            }
        }

        private void OnEmoteEnd(Character.Emote em)
        {
            // An emote-end for a different emote sets complete back to false.
            complete = em == emote;
        }
    }
}
