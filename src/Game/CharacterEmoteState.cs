/*
 * Animator state behaviour for character emotes. Entering the state pauses the parent
 * PersonWalker, and the Operating emote also starts a looping work sound. Leaving the state
 * unpauses the walker, stops the loop and sends "emote-end", with the emote as its argument, to
 * every Behavior component on the parent Character.
 */
using EvbeRo.Utils;
using UnityEngine;

namespace EvbeRo.Game
{
	public class CharacterEmoteState : StateMachineBehaviour
	{
		// This should be set to the same index as in Character.Emotes
		public Character.Emote emote;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// Set the agent to stoped
			animator.GetComponentInParent<PersonWalker>().isPaused = true;

			if (emote == Character.Emote.Operating)
			{
				Sound.StartLoop(AudioEvent.ServantWork, this);
			}
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
		{
			animator.GetComponentInParent<PersonWalker>().isPaused = false;
			Character c = animator.GetComponentInParent<Character>();
			Sound.StopLoop(this);

			foreach (BehaviorDesigner.Runtime.Behavior b in c.GetComponents<BehaviorDesigner.Runtime.Behavior>())
			{
				b.SendEvent("emote-end", emote);
			}
		}
	}
}
