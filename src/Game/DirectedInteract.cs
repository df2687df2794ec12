namespace EvbeRo.Game {
    using BehaviorDesigner.Runtime;
    using BehaviorDesigner.Runtime.Tasks;

    [TaskCategory("Cutscene")]
    public class DirectedInteract : Action {
        public SharedGameObject interactable;

        private Interactable i;

        public override void OnStart() {
        
            i = interactable.Value.GetComponent<Interactable>();
            // Queues the interactable for the nearest free servant of its role. The task finishes
            // only after something clears isQueued.
            i.isQueued = TaskQueue.GetInstance(i.servantRole).Enqueue(i);

        }

        public override TaskStatus OnUpdate() {
            if (!i.isQueued) {
                return TaskStatus.Success;
            }
            return TaskStatus.Running;
        }
    }
}
