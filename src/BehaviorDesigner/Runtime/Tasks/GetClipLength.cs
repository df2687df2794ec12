/*
 * Reads an animation clip's length in seconds from the target's Animation component into a shared
 * float, failing if the component or clip is missing.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
	[TaskCategory("Unity/Animation")]
	[TaskDescription("Get animation clip length")]
	public class GetClipLength : Action
	{
		public SharedGameObject targetObject;
		public SharedString clipName;

		public SharedFloat result;

		private Animation anim;

		public override void OnStart()
		{
			// Looked up once per run, so a null target makes every update fail.
			anim = (targetObject.Value != null) ? targetObject.Value.GetComponent<Animation>() : null;
		}

		public override TaskStatus OnUpdate()
		{
			if (anim == null)
			{
				return TaskStatus.Failure;
			}
			// An empty or null name falls back to the component's default clip.
			AnimationClip animationClip = (!string.IsNullOrEmpty(clipName.Value)) ? anim.GetClip(clipName.Value) : anim.clip;
			if (animationClip == null)
			{
				return TaskStatus.Failure;
			}
			result.Value = animationClip.length;
			return TaskStatus.Success;
		}
	}
}
