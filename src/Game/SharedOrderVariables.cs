/*
 * Behavior Designer shared variables holding order assets and order states.
 */
using BehaviorDesigner.Runtime;

namespace EvbeRo.Game
{
    public class SharedOrderAsset : SharedVariable<OrderAsset> { }

    public class SharedOrderState : SharedVariable<Order.State> { }
}
