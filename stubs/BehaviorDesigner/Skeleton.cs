// SKELETON (issue 3 in progress)
using System;
namespace BehaviorDesigner.Runtime
{
    public abstract class SharedVariable { }
    public abstract class SharedVariable<T> : SharedVariable { public T Value { get; set; } }
    public class SharedGameObject : SharedVariable<UnityEngine.GameObject> { }
    public class SharedTransform : SharedVariable<UnityEngine.Transform> { }
    public class SharedString : SharedVariable<string> { }
    public class SharedFloat : SharedVariable<float> { }
    public class SharedObjectList : SharedVariable<System.Collections.Generic.List<UnityEngine.Object>> { }
    public class Behavior : UnityEngine.MonoBehaviour { }
    public class BehaviorTree : Behavior { }
    public class ExternalBehavior : UnityEngine.ScriptableObject { }
    public class ObjectDrawerAttribute : Attribute { }
}
namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus { Inactive, Failure, Success, Running }
    public abstract class Task
    {
        public Behavior Owner;
        protected UnityEngine.GameObject gameObject;
        protected UnityEngine.Transform transform;
        public virtual void OnAwake() { }
        public virtual void OnStart() { }
        public virtual TaskStatus OnUpdate() => TaskStatus.Success;
        public virtual void OnEnd() { }
        protected T GetComponent<T>() where T : UnityEngine.Component => gameObject.GetComponent<T>();
    }
    public abstract class Action : Task { }
    public class TaskCategoryAttribute : Attribute { public TaskCategoryAttribute(string category) { } }
    public class TaskDescriptionAttribute : Attribute { public TaskDescriptionAttribute(string description) { } }
    public class TaskIconAttribute : Attribute { public TaskIconAttribute(string path) { } }
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
}
namespace BehaviorDesigner { }
