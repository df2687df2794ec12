/*
 * Animator state behaviour that starts the configured sound as a loop on state entry and stops it
 * on exit, but only when loop is set; otherwise it does nothing.
 */
using EvbeRo.Utils;
using UnityEngine;


namespace EvbeRo.Game
{
	public class CharacterSoundEmoteState : StateMachineBehaviour
	{
		public AudioEvent sound;
		public bool loop;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (loop)
				Sound.StartLoop(sound, this);
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
		{
			if (loop)
				Sound.StopLoop(this);
		}
	}
}
