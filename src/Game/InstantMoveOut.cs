/*
 * Behavior tree action that makes the agent's Guest vacate at once through ForceVacate; it
 * succeeds whether or not a Guest is attached.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace EvbeRo.Game
{
    [TaskCategory("Calvelia")]
    [TaskDescription("Instant move out - no reception interaction, no likes gained, nothing. It's just you and the streets now")]
    public class InstantMoveOut : Action
    {
        public override TaskStatus OnUpdate()
        {
            Guest guest = GetComponent<Guest>();
            if (guest)
            {
                guest.ForceVacate();
            }
            return TaskStatus.Success;
        }
    }
}
