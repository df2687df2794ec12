/*
 * Lets a guest try to take a queued order and report success.
 */
namespace EvbeRo.Game.Routines
{
    public interface IQueuedGuest
    {
        bool TryAssignOrder(IQueuedOrder order);
    }
}
