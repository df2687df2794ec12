/*
 * Wraps a DirectedOrder task and, after the base OnAwake, passes its own orderQueue variable on to
 * the wrapped performOrder.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace EvbeRo.Game.Routines
{
	public class DirectedOrderLegacyBase<T> : PerformOrderLegacyBase<T> where T : DirectedOrder, new()
	{
		public SharedString orderQueue;

		public override void OnAwake()
		{
			base.OnAwake();

			performOrder.orderQueue = orderQueue;
		}
	}
}
