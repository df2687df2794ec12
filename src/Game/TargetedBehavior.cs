using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace EvbeRo.Game
{
    /// <summary>
    /// Task whose body is another tree: OnStart enables behavior, which a subclass sets first; the
    /// task runs until that tree ends and then returns its result.
    /// </summary>
    public abstract class TargetedBehavior : Action
    {
        protected Behavior behavior;
        protected bool behaviorComplete;

        public override void OnStart()
        {
            behaviorComplete = false;
            behavior.OnBehaviorEnd += OnBehaviorEnd;
            behavior.EnableBehavior();
        }

        public override TaskStatus OnUpdate()
        {
            return behaviorComplete ? behavior.ExecutionStatus : TaskStatus.Running;
        }

        public override void OnEnd()
        {
            // behavior is null when a subclass's OnStart returned before setting it.
            if (behavior != null)
                behavior.OnBehaviorEnd -= OnBehaviorEnd;
        }

        void OnBehaviorEnd(Behavior ended)
        {
            behaviorComplete = true;
        }
    }
}
