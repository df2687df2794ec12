/*
 * GoTo variant that moves the character held in a shared variable, by pointing the task's owner,
 * transform and game object at it before the base start.
 */
namespace EvbeRo.Game {
    using BehaviorDesigner.Runtime;
    using BehaviorDesigner.Runtime.Tasks;

    [TaskCategory("Cutscene")]
    public class DirectedGoTo : GoTo {
        public SharedGameObject character;

        public override void OnStart() {
            var comp = character.Value.GetComponent<Character>();

            Owner = comp.RoutineBehavior;
            Transform = comp.transform;
            GameObject = comp.gameObject;

            base.OnStart();
        }
    }
}
