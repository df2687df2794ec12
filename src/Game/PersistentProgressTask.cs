/*
 * A timed task whose progress adds up across sessions in totalProgress, which nothing here resets.
 */
using UnityEngine;

namespace EvbeRo.Game {
	public class PersistentProgressTask : TimedInteractable {
		public float maxTime = 10;
		public float totalProgress;

		public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate(Servant servant) {
			var status = base.OnUpdate(servant);

			totalProgress += Time.deltaTime;
			if (timerMask) {
				// Example: maxTime 10 and totalProgress 2.5 give a cutoff of 0.25.
				timerMask.alphaCutoff = totalProgress / maxTime;
			}

			if (totalProgress >= maxTime) {
				return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
			}

			if (status == BehaviorDesigner.Runtime.Tasks.TaskStatus.Running) {
				return status;
			}

			// After the base timer stops running, the servant stays on the task unless its role
			// has queued tasks, which ends this session as a success.
			if (!TaskQueue.GetInstance(servantRole).IsEmpty())
			{
				return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
			}

			return BehaviorDesigner.Runtime.Tasks.TaskStatus.Running;
		}

		public override void OnEnd(Servant servant, BehaviorDesigner.Runtime.Tasks.TaskStatus status) {
			if (totalProgress >= maxTime) {
				// Disables this component once the total reaches maxTime.
				enabled = false;
			}
			base.OnEnd(servant, status);
		}
	}
}
