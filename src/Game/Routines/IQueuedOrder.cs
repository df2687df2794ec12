/*
 * A queued order exposes its asset and is told when someone takes it.
 */
namespace EvbeRo.Game.Routines
{
    public interface IQueuedOrder
    {
        OrderAsset GetOrderAsset();
        void OnOrderAssigned();
    }
}
