/*
 * Legacy wrapper around a FilteredDirectedOrder. It hands the task's shared filter list to the
 * inner task.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace EvbeRo.Game.Routines
{
    [TaskCategory("Calvelia/Legacy")]
    [TaskDescription("Perform a given order, legacy version, please use Calvelia/DirectedOrder instead")]
    public class FilteredDirectedOrderLegacy : DirectedOrderLegacyBase<FilteredDirectedOrder>
    {
        public SharedObjectList filter;

        public override void OnAwake()
        {
            base.OnAwake();
            // This runs after base.OnAwake, which is what gives performOrder a value, so the inner
            // task reads this same shared list.
            performOrder.filter = filter;
        }
    }
}
