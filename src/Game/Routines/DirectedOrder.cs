/*
 * Behavior Designer task in which a guest waits for an order from a named order queue. On start it
 * adds itself to that queue and keeps running until TryAssignOrder gives it an order. It then runs
 * the PerformOrder logic, and it leaves the queue when it ends.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using DG.Tweening.Plugins;

namespace EvbeRo.Game.Routines
{
	[TaskCategory("Calvelia")]
	[TaskDescription("Perform an order issued by level director")]
	public class DirectedOrder : PerformOrder, IQueuedGuest
	{
		public SharedString orderQueue;

		public virtual bool TryAssignOrder(IQueuedOrder issuedOrder)
		{
			// Builds the guest's own order from the issued asset and stores that asset in the
			// shared variable; every issued order is accepted.
			SetOrder(issuedOrder.GetOrderAsset().CreateOrder(guest));
			orderAsset.Value = order.asset;
			issuedOrder.OnOrderAssigned();

			return true;
		}

		public override void OnStart()
		{
			this.behavior = gameObject.GetComponent<EvbeRo.Game.Character>().RoutineBehavior;
			if (this.behavior.ExecutionStatus == TaskStatus.Running)
			{
				UnityEngine.Debug.LogWarning(gameObject.name + " : Routine action called on already running routine behavior tree. Don't do this!");
			}
			guest = gameObject.GetComponent<Guest>();
			// Clears any earlier order so the task waits again on each start.
			order = null;

			OrderQueue.Get(orderQueue.Value).Add(this);
		}

		public override TaskStatus OnUpdate()
		{
			// waiting while no-one will assign order
			if (order == null)
			{
				return TaskStatus.Running;
			}
			else
			{
				return base.OnUpdate();
			}
		}

		public override void OnEnd()
		{
			OrderQueue.Get(orderQueue.Value).Remove(this);

			base.OnEnd();
		}
	}
}
