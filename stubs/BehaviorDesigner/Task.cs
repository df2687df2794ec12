// Stand-in for Behavior Designer's tasks (BehaviorDesigner.Runtime.Tasks): the Task base class the game's
// actions derive from, and TaskStatus. A Behavior runs a task: OnAwake once, OnStart when the tree starts,
// OnUpdate each frame until it returns Success or Failure, then OnEnd (see Behavior.cs). Owner, GameObject
// and Transform are set by the Behavior, or by hand for a task run by another task.
using System.Collections;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus { Inactive, Failure, Success, Running }

    public abstract class Task
    {
        public Behavior Owner;
        protected GameObject gameObject;
        protected Transform transform;

        public GameObject GameObject { set => gameObject = value; }

        public Transform Transform { set => transform = value; }

        public virtual void OnAwake() { }

        public virtual void OnStart() { }

        public virtual TaskStatus OnUpdate() => TaskStatus.Success;

        public virtual void OnEnd() { }

        protected T GetComponent<T>() => gameObject.GetComponent<T>();

        protected T[] GetComponents<T>() => gameObject.GetComponents<T>();

        protected Coroutine StartCoroutine(IEnumerator routine) => Owner.StartCoroutine(routine);
    }

    public abstract class Action : Task { }
}
