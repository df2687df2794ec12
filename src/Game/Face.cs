/*
 * Behavior tree action that turns a PersonWalker in one tick. A set target wins. Otherwise Flip
 * reverses the current facing, and Left or Right applies that side. It always succeeds.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace EvbeRo.Game
{
    [TaskCategory("Calvelia")]
    [TaskDescription("Face character in given direction or towards given transform")]
    public class Face : Action
    {
        public enum Direction { Left, Right, Flip };

        public SharedGameObject target;
        public Direction direction;

        public override TaskStatus OnUpdate()
        {
            PersonWalker walker = GetComponent<PersonWalker>();
            if (target.Value)
            {
                var delta = target.Value.transform.position - walker.transform.position;
                // A target to the left (negative x delta) faces left, and a delta of exactly zero
                // faces right.
                walker.Face(delta.x < 0);
            }
            else if (direction == Direction.Flip)
            {
                walker.Face(!walker.IsFacingLeft);
            }
            else
            {
                walker.Face(direction == Direction.Left);
            }
            return TaskStatus.Success;
        }
    }
}
