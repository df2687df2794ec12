/*
 * Behavior tree action that looks up a Waypoint by a fixed key and stores its GameObject, or null,
 * in a shared variable.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace EvbeRo.Game
{
    [TaskCategory("Calvelia")]
    [TaskDescription("Find a waypoint component in a scene")]
    public class FindWaypoint : Action
    {
        [Tooltip("Task returns success even if no waypoint was found")]
        public bool returnSuccess = true;
        public string waypointKey;
        public SharedGameObject result;

        public override TaskStatus OnUpdate()
        {
            Waypoint waypoint = Waypoint.Get(waypointKey);
            result.Value = waypoint ? waypoint.gameObject : null;
            // The ternary takes (returnSuccess || waypoint) as its condition, so the task fails
            // only when returnSuccess is false and nothing matched.
            return returnSuccess || waypoint ? TaskStatus.Success : TaskStatus.Failure;
        }
    }
}
