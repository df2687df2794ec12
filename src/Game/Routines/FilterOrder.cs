/*
 * Adds the configured order to the character's "forbidenOrders" list in its logic tree and always
 * returns Success. If that variable is missing or holds no list, nothing is added. Each run
 * appends the order again.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

namespace EvbeRo.Game.Routines
{
    [TaskCategory("Calvelia")]
    [TaskDescription("Skip this order from now on")]
    public class FilterOrder : Action
    {
        public OrderAsset order;

        public override TaskStatus OnUpdate()
        {
            var forbidenOrders = this.GetComponent<Character>().LogicBehavior.GetVariable("forbidenOrders") as SharedObjectList;
            if (forbidenOrders != null && forbidenOrders.Value != null)
            {
                forbidenOrders.Value.Add(order);
            }
            return TaskStatus.Success;
        }
    }
}
