/*
 * Behavior task that creates an Order from orderAsset for this guest and advances it every update
 * until it completes or expires. A RoutineOrder also runs the guest's RoutineBehavior through the
 * TargetedBehavior base: it makes sure an "orderState" variable exists, lets the order set up the
 * tree, and listens for "get-angry". Any other order is simply polled. The guest's OnOrderUpdate
 * calls OnOrderUpdate, which mirrors the state into the tree, fires the expiry objective event,
 * computes the reward on completion and shows a bubble when the order becomes servable. OnEnd
 * removes these hooks and ends the order.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using EvbeRo.Events;

namespace EvbeRo.Game.Routines
{
    [TaskCategory("Calvelia")]
    [TaskDescription("Perform a given order")]
    public class PerformOrder : TargetedBehavior
    {
        public SharedOrderAsset orderAsset;
        public bool returnSuccess = true;

        protected Order order;
        protected SharedOrderState orderState;
        protected Guest guest;
        protected bool noRoutine;
        protected EvbeRo.UI.GuestBubble bubble;

        /// <summary>
        /// Needs guest and behavior to be set already, which OnStart does before calling this.
        /// noRoutine decides whether the tree path is used for the rest of the run.
        /// </summary>
        public void SetOrder(Order order)
        {
            this.order = order;
            var routineOrder = order as RoutineOrder;
            noRoutine = routineOrder == null;
            if (!noRoutine)
            {
                base.OnStart();

                // An existing orderState variable is reused; otherwise one is created, so
                // OnOrderUpdate always has a variable to write.
                orderState = behavior.GetVariable("orderState") as SharedOrderState;
                if (orderState == null)
                {
                    orderState = new SharedOrderState();
                    behavior.SetVariable("orderState", orderState);
                }

                routineOrder.InitBehavior(behavior);
                behavior.RegisterEvent("get-angry", GetAngry);
            }
            guest.order = order;
            guest.OnOrderUpdate.AddListener(OnOrderUpdate);
        }

        public override void OnStart()
        {
            guest = GetComponent<Guest>();
            behavior = guest.RoutineBehavior;

            //check if routine is already running. try to get its order if so
            PerformOrder previousTask = null;
            // If the routine tree is already running, an active PerformOrder in the logic tree is
            // looked up. That task later receives the new order, and its behaviorComplete flag is
            // cleared.
            if (behavior.ExecutionStatus == TaskStatus.Running)
            {
                previousTask = guest.LogicBehavior.GetActiveTasks().Find(t => t is PerformOrder) as PerformOrder;
                if(previousTask == null)
                {
                    Debug.LogWarning(gameObject.name + " : Routine action called on already running routine behavior tree. Don't do this!");
                }
            }

            order = orderAsset.Value.CreateOrder(guest);
            SetOrder(order);

            //new order. try to give data to the parent task
            if (previousTask != null)
            {
                previousTask.order = order;
                previousTask.behaviorComplete = false;
            }
        }

        public override TaskStatus OnUpdate()
        {
            // The order is advanced by the frame time before its state is read, so an expiry in
            // this frame is reported in the same update.
            order.Update(Time.deltaTime);
            if (noRoutine)
            {
                // Without a routine, EXPIRED gives Success or Failure depending on returnSuccess,
                // COMPLETE gives Success, and every other state keeps the task Running.
                switch (order.state) {
                    case Order.State.EXPIRED:
                        return returnSuccess ? TaskStatus.Success : TaskStatus.Failure;
                    case Order.State.COMPLETE:
                        return TaskStatus.Success;
                    default:
                        return TaskStatus.Running;
                }
            }
            var status = base.OnUpdate();
            // The base status is passed through, except that a successful finish on an expired
            // order becomes Failure when returnSuccess is false.
            if (status == TaskStatus.Success && order.state == Order.State.EXPIRED && !returnSuccess)
                return TaskStatus.Failure;

            return status;
        }

        public override void OnEnd()
        {
            guest.OnOrderUpdate.RemoveListener(OnOrderUpdate);
            if (order != null)
            {
                order.OnEnd();
            }
            if (!noRoutine)
            {
                behavior.UnregisterEvent("get-angry", GetAngry);
                base.OnEnd();
            }
            // Clearing the bubble lets the next run fetch and display a fresh one.
            bubble = null;
        }

        public void OnOrderUpdate(Order order)
        {
            // Only a routine order has a tree variable to follow its state.
            if (!noRoutine)
                this.orderState.Value = order.state;
            switch (order.state)
            {
                case Order.State.EXPIRED:
                    EventManager.Fire(new Objective_OrderExpired(order));
                    if (!noRoutine)
                        behavior.SendEvent("expired");
                    break;
                case Order.State.COMPLETE:
                    // The reward starts from the order's own likes; then every LikesModifier on
                    // this object is applied in component order. With two modifiers, both bonuses
                    // are added on top.
                    LikesBonus reward = order.GetLikes();

                    var likesMod = GetComponents<LikesModifier>();
                    if (likesMod.Length > 0)
                    {
                        for (int i = 0; i < likesMod.Length; i++)
                        {
                            reward.Apply(likesMod[i].bonus);
                        }
                    }

                    order.Reward = reward;
                    break;
                case Order.State.SERVABLE:
                    // The bubble is fetched from the stage UI pool for the order's servant only
                    // once per run, so later SERVABLE updates do not fetch another.
                    if (!bubble)
                    {
                        bubble = LevelController.Instance.stageUI.bubbles[order.servant].Get().GetComponent<EvbeRo.UI.GuestBubble>();
                        bubble.Display(order);
                    }
                    break;
            }
        }

        public virtual void GetAngry()
        {
            order.guest.animator.SetTrigger(Character.Emote.Angry.ToString());

            // Anger only matters while the order is SERVABLE, and it pushes t to the next
            // threshold. For example, with fast 10 and medium 20: at t 25 the order expires; at t
            // 15, t becomes 20; at t 5, t becomes 10. If neverExpires is set, t 25 falls to the
            // second branch and stays 25.
            if(order.state == Order.State.SERVABLE)
            {
                if (order.t > order.config.medium && !order.config.neverExpires)
                    order.state = Order.State.EXPIRED;
                else if (order.t > order.config.fast)
                    order.t = Mathf.Max(order.config.medium, order.t);
                else
                    order.t = Mathf.Max(order.config.fast, order.t);
            }
        }
    }
}
