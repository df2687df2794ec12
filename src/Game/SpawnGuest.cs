using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace EvbeRo.Game
{
    [TaskCategory("Calvelia")]
    [TaskDescription("Spawn a guest of a guest asset at a spawn point, e.g. a waypoint found by FindWaypoint")]
    public class SpawnGuest : Action
    {
        public GuestAssetBase guest;
        public SharedGameObject spawnPoint;

        /// <summary>
        /// The guest enters the level when its Logic tree starts, on its first frame.
        /// </summary>
        public override TaskStatus OnUpdate()
        {
            return guest.SpawnGuest(spawnPoint.Value.transform.position) ? TaskStatus.Success : TaskStatus.Failure;
        }
    }
}
