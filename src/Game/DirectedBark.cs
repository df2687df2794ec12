/*
 * Bark variant that speaks for the character held in a shared variable rather than for the tree's
 * own object. It points the task's owner, transform and game object at that character before the
 * base start runs.
 */
namespace EvbeRo.Game {
    using BehaviorDesigner.Runtime;
    using BehaviorDesigner.Runtime.Tasks;
    using State;
    using UnityEngine;

    [TaskCategory("Cutscene")]
    public class DirectedBark : Bark {
        public SharedGameObject character;

        public override void OnStart() {
            var comp = character.Value.GetComponent<Character>();

            Owner = comp.RoutineBehavior;
            Transform = comp.transform;
            GameObject = comp.gameObject;

            this.transform = comp.transform;
            this.gameObject = comp.gameObject;

            base.OnStart();
        }
    }
}
