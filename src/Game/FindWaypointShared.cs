/*
 * Same lookup as FindWaypoint, but the key is read from a shared string at each update, so other
 * tasks can change which waypoint is found.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace EvbeRo.Game
{
    [TaskCategory("Calvelia")]
    [TaskDescription("Find a waypoint component in a scene")]
    public class FindWaypointShared : Action
    {
        [Tooltip("Task returns success even if no waypoint was found")]
        public bool returnSuccess = true;
        public SharedString waypointKey;
        public SharedGameObject result;

        public override TaskStatus OnUpdate()
        {
            Waypoint waypoint = Waypoint.Get(waypointKey.Value);
            result.Value = waypoint ? waypoint.gameObject : null;
            // Fails only when returnSuccess is false and no waypoint matched; result is set to
            // null on a miss either way.
            return returnSuccess || waypoint ? TaskStatus.Success : TaskStatus.Failure;
        }
    }
}
