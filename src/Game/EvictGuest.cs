/*
 * Behavior tree action that asks the agent's Guest component to evict itself; it fails when no
 * Guest is attached and succeeds once Evict has been called.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace EvbeRo.Game
{
    [TaskCategory("Calvelia")]
    [TaskDescription("Notify level controller that this guest should be considered served for guest counter purpose")]
    [TaskIcon("{SkinColor}ReturnFailureIcon.png")]
    public class EvictGuest : Action
    {
        public override TaskStatus OnUpdate()
        {
            Guest guest = GetComponent<Guest>();
            if (!guest)
                return TaskStatus.Failure;

            guest.Evict(null);
            return TaskStatus.Success;
        }
    }
}
