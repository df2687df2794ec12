/*
 * Runs a PerformOrder-type task from a plain Action with non-shared fields. OnAwake builds the
 * inner task, wraps orderAsset in a new SharedOrderAsset, copies returnSuccess, and then forwards
 * OnStart, OnUpdate and OnEnd unchanged. PerformOrderLegacy is this wrapper for PerformOrder
 * itself.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace EvbeRo.Game.Routines
{
    [TaskCategory("Calvelia/Legacy")]
    [TaskDescription("Perform a given order, legacy version, please use Calvelia/PerformOrder instead")]
    public class PerformOrderLegacy : PerformOrderLegacyBase<Routines.PerformOrder>
    {
        
    }

    public class PerformOrderLegacyBase<T> : Action where T : Routines.PerformOrder, new()
    {
        public OrderAsset orderAsset;
        public bool returnSuccess = true;

        protected T performOrder;

        public override void OnAwake() {
            performOrder = new T();
            performOrder.orderAsset = new SharedOrderAsset();
            performOrder.orderAsset.Value = orderAsset;
            performOrder.returnSuccess = returnSuccess;

            // The inner task is created here rather than by the tree, so it is given this task's
            // owner, transform and gameObject by hand. Its GetComponent calls depend on these.
            performOrder.Owner = Owner;
            performOrder.Transform = transform;
            performOrder.GameObject = gameObject;
        }

        public override void OnStart()
        {
            performOrder.OnStart();
        }

        public override TaskStatus OnUpdate()
        {
            return performOrder.OnUpdate();
        }

        public override void OnEnd()
        {
            performOrder.OnEnd();
        }
    }
}
