/*
 * Legacy task that wraps a DirectedOrder through DirectedOrderLegacyBase and adds nothing of its
 * own.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace EvbeRo.Game.Routines
{
	[TaskCategory("Calvelia/Legacy")]
	[TaskDescription("Perform a given order, legacy version, please use Calvelia/DirectedOrder instead")]
	public class DirectedOrderLegacy : DirectedOrderLegacyBase<DirectedOrder>
	{
	}
}
