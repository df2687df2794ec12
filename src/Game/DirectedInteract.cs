/*
 * Behavior-tree action that puts an interactable on the task queue for its servant role and keeps
 * running until the interactable's isQueued flag is cleared.
 */
namespace EvbeRo.Game {
    using BehaviorDesigner.Runtime;
    using BehaviorDesigner.Runtime.Tasks;

    [TaskCategory("Cutscene")]
    public class DirectedInteract : Action {
        public SharedGameObject interactable;

        private Interactable target;

        public override void OnStart() {
        
            target = interactable.Value.GetComponent<Interactable>();
            // Enqueue's result becomes isQueued, so if it returns false the task succeeds on its
            // first update.
            target.isQueued = TaskQueue.GetInstance(target.servantRole).Enqueue(target);

        }

        public override TaskStatus OnUpdate() {
            if (!target.isQueued) {
                return TaskStatus.Success;
            }
            return TaskStatus.Running;
        }
    }
}
