/*
 * DirectedOrder variant that refuses issued orders whose asset appears in the filter list. A
 * refused order is not reported to the issuer and the task keeps waiting. A null filter accepts
 * every order.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace EvbeRo.Game.Routines
{

	[TaskCategory("Calvelia")]
	[TaskDescription("Perform an order issued by level director, but restricted by counter filter.")]
	public class FilteredDirectedOrder : DirectedOrder
	{
		public SharedObjectList filter;

		public override bool TryAssignOrder(IQueuedOrder issuedOrder)
		{
			var order = issuedOrder.GetOrderAsset().CreateOrder(guest);

			if (filter.Value != null)
				for (int i = 0; i < filter.Value.Count; i++)
				{
					var asset = filter.Value[i] as OrderAsset;
					if (order.asset == asset)
						return false; // order was filtered out
				}

			issuedOrder.OnOrderAssigned();
			SetOrder(order);
			orderAsset.Value = order.asset;

			return true; // order was successufully assigned
		}
	}
}
