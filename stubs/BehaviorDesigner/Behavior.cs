// Stand-in for Behavior Designer's Behavior and BehaviorTree components. A tree runs (its own copy of) the
// root task of its ExternalBehavior. It starts when the component starts (unless enabled or disabled
// before), on EnableBehavior and when ExternalBehavior is set (on an active, enabled component); while it
// runs, Update calls the task's OnUpdate each frame until it returns Success or Failure, then OnEnd, and
// the tree ends with that status (ExecutionStatus, OnBehaviorEnd). DisableBehavior, or setting
// ExternalBehavior, stops a running tree: OnEnd, ExecutionStatus Inactive, OnBehaviorEnd. A disabled
// component pauses its tree. Events are handlers kept by name; SendEvent without an argument reaches the
// handlers without one, SendEvent<T> those taking a T.
using System;
using System.Collections;
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public class Behavior : MonoBehaviour
    {
        public delegate void BehaviorHandler(Behavior behavior);

        [SerializeField] string behaviorName = "Behavior";
        [SerializeField] ExternalBehavior externalBehavior;
        readonly List<SharedVariable> variables = new List<SharedVariable>();
        readonly Dictionary<string, List<Delegate>> events = new Dictionary<string, List<Delegate>>();
        ExternalBehavior loaded;
        Task root;
        bool awake, touched;
        int run;

        public event BehaviorHandler OnBehaviorStart, OnBehaviorEnd;

        public string BehaviorName { get => behaviorName; set => behaviorName = value; }

        public TaskStatus ExecutionStatus { get; private set; }

        public ExternalBehavior ExternalBehavior
        {
            get => externalBehavior;
            set
            {
                Stop();
                externalBehavior = value;
                if (isActiveAndEnabled) EnableBehavior();
            }
        }

        public void EnableBehavior()
        {
            touched = true;
            Load();
            if (ExecutionStatus == TaskStatus.Running || root == null) return;
            ExecutionStatus = TaskStatus.Running;
            run++;
            OnBehaviorStart?.Invoke(this);
            if (ExecutionStatus != TaskStatus.Running) return;
            if (!awake)
            {
                awake = true;
                root.OnAwake();
            }
            root.OnStart();
        }

        public void DisableBehavior()
        {
            touched = true;
            Stop();
        }

        /// <summary>
        /// This stub returns only the root task, since the stub runs no child tasks. Behavior
        /// Designer's GetActiveTasks lists the running tasks anywhere in the tree.
        /// </summary>
        public List<Task> GetActiveTasks() => ExecutionStatus == TaskStatus.Running ? new List<Task> { root } : new List<Task>();

        public SharedVariable GetVariable(string name)
        {
            Load();
            return Variables.Find(variables, name);
        }

        public void SetVariable(string name, SharedVariable item)
        {
            Load();
            Variables.Set(variables, name, item);
        }

        public void SetVariableValue(string name, object value)
        {
            Load();
            Variables.SetValue(variables, name, value, "Behavior " + behaviorName + " of " + gameObject.name);
        }

        public void RegisterEvent(string name, System.Action handler) => Handlers(name).Add(handler);

        public void RegisterEvent<T>(string name, Action<T> handler) => Handlers(name).Add(handler);

        public void UnregisterEvent(string name, System.Action handler) => Handlers(name).Remove(handler);

        public void UnregisterEvent<T>(string name, Action<T> handler) => Handlers(name).Remove(handler);

        public void SendEvent(string name)
        {
            foreach (var handler in Handlers(name).ToArray()) (handler as System.Action)?.Invoke();
        }

        public void SendEvent<T>(string name, T arg)
        {
            foreach (var handler in Handlers(name).ToArray()) (handler as Action<T>)?.Invoke(arg);
        }

        List<Delegate> Handlers(string name) => events.TryGetValue(name, out var list) ? list : events[name] = new List<Delegate>();

        void Start()
        {
            if (!touched) EnableBehavior();
        }

        void Update()
        {
            if (ExecutionStatus != TaskStatus.Running) return;
            int current = run;
            // This stub updates only the root task each frame. In Behavior Designer the behavior
            // manager steps through the whole tree, so here a task that holds other tasks must run
            // them itself.
            var status = root.OnUpdate();
            // The task may have stopped or restarted its own tree meanwhile.
            if ((status == TaskStatus.Success || status == TaskStatus.Failure) && current == run && ExecutionStatus == TaskStatus.Running)
                End(status);
        }

        void Stop()
        {
            if (ExecutionStatus == TaskStatus.Running) End(TaskStatus.Inactive);
        }

        void End(TaskStatus status)
        {
            ExecutionStatus = status;
            root.OnEnd();
            OnBehaviorEnd?.Invoke(this);
        }

        // Makes this tree's copy of the asset's root task once per asset (see ExternalBehavior.cs).
        void Load()
        {
            if (loaded == externalBehavior) return;
            loaded = externalBehavior;
            awake = false;
            if (loaded != null) foreach (var variable in loaded.Variables) Copy(variable, typeof(SharedVariable));
            root = loaded != null && loaded.RootTask != null ? (Task)Copy(loaded.RootTask, typeof(Task)) : null;
        }

        object Copy(object value, Type type)
        {
            switch (value)
            {
                case SharedVariable variable when !string.IsNullOrEmpty(variable.Name):
                    var found = Variables.Find(variables, variable.Name);
                    if (found == null) variables.Add(found = (SharedVariable)CopyFields(variable));
                    return type.IsInstanceOfType(found) ? found : CopyFields(variable);
                case SharedVariable variable:
                    return CopyFields(variable);
                case Task task:
                    var copy = (Task)CopyFields(task);
                    foreach (var field in UnityEngine.Object.SerializedFields(task.GetType()))
                        if (IsTreePart(field.GetValue(task))) field.SetValue(copy, Copy(field.GetValue(task), field.FieldType));
                    copy.Owner = this;
                    copy.GameObject = gameObject;
                    copy.Transform = transform;
                    return copy;
                case IList list:
                    var itemType = value is Array ? value.GetType().GetElementType() : value.GetType().GetGenericArguments()[0];
                    var items = (IList)(value is Array array ? array.Clone() : Activator.CreateInstance(value.GetType()));
                    for (int i = 0; i < list.Count; i++)
                        if (value is Array) items[i] = Copy(list[i], itemType);
                        else items.Add(Copy(list[i], itemType));
                    return items;
                default:
                    return value;
            }
        }

        static bool IsTreePart(object value)
        {
            if (value is Task || value is SharedVariable) return true;
            if (value is IList list)
                foreach (var item in list)
                    if (item is Task || item is SharedVariable) return true;
            return false;
        }

        static object CopyFields(object source)
        {
            var copy = UnityEngine.Object.CreateLike(source);
            UnityEngine.Object.CopySerializedFields(source, copy, new Dictionary<UnityEngine.Object, UnityEngine.Object>());
            return copy;
        }
    }

    public class BehaviorTree : Behavior { }
}
