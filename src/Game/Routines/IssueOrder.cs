/*
 * Puts an order into the named OrderQueue and succeeds once someone takes it. OnStart wraps
 * orderAsset in a QueuedOrder, and the task keeps Running until that order's OnOrderAssigned sets
 * isAssigned. With instantAction the task starts out assigned, so it succeeds on its first update
 * and leaves the order in the queue.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace EvbeRo.Game.Routines
{
    [TaskCategory("Calvelia")]
    [TaskDescription("Add an order to director queue. Returns when somebody takes the order issued from the queue.")]
    public class IssueOrder : Action
    {
        public OrderAsset orderAsset;
        public SharedString orderQueue;
        public bool instantAction;
        protected bool isAssigned;

        protected QueuedOrder queuedOrder;

        /// <summary>
        /// Queue entry that links back to the issuing task. With no parent task, assignment only
        /// hands out the asset and does not notify any task.
        /// </summary>
        public class QueuedOrder : IQueuedOrder
        {
            private IssueOrder parentTask;
            private OrderAsset orderAsset;

            public QueuedOrder(OrderAsset asset, IssueOrder task = null)
            {
                orderAsset = asset;
                parentTask = task;
            }

            public void OnOrderAssigned()
            {
                if (parentTask != null)
                    parentTask.isAssigned = true;
            }

            public OrderAsset GetOrderAsset()
            {
                return orderAsset;
            }
        }

        public override void OnStart()
        {
            isAssigned = instantAction;
            // The back link is left null for instant actions, because those are already treated as
            // assigned.
            queuedOrder = new QueuedOrder(orderAsset, instantAction ? null : this);
            OrderQueue.Get(orderQueue.Value).Add(queuedOrder);
        }

        public override TaskStatus OnUpdate()
        {
            return isAssigned ? TaskStatus.Success : TaskStatus.Running;
        }

        public override void OnEnd()
        {
            // Only a waiting task takes its order back out of the queue when it ends, so an
            // interrupted task leaves no unclaimed order behind.
            if (!instantAction)
                OrderQueue.Get(orderQueue.Value).Remove(queuedOrder);
        }

    }
}
