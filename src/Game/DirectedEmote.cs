/*
 * PlayEmote variant aimed at another character. It retargets the task to that character, owned by
 * its routine tree when one is present and by its logic tree otherwise, before the base start
 * runs.
 */
namespace EvbeRo.Game {
    using BehaviorDesigner.Runtime;
    using BehaviorDesigner.Runtime.Tasks;

    [TaskCategory("Cutscene")]
    public class DirectedEmote : PlayEmote {
        public SharedGameObject character;

        public override void OnStart() {
            var comp = character.Value.GetComponent<Character>();

            Owner = comp.RoutineBehavior ? comp.RoutineBehavior : comp.LogicBehavior;
            Transform = comp.transform;
            GameObject = comp.gameObject;

            base.OnStart();
        }
    }
}
