// Stand-in for Unity's UnityEvent: listeners added by code, and persistent calls (a target object and
// the name of its public method) that prefabs set up as serialized data. Invoke runs the persistent
// calls, then the listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;

        // The method takes the event's arguments or none.
        internal void Invoke(object[] args)
        {
            if (!target) return;
            var methods = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == methodName).ToArray();
            var method = methods.FirstOrDefault(m => m.GetParameters().Length == args.Length)
                ?? methods.FirstOrDefault(m => m.GetParameters().Length == 0)
                ?? throw new MissingMethodException(target.GetType().Name, methodName);
            method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : args, null);
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();

        protected void InvokePersistent(params object[] args)
        {
            foreach (var call in persistentCalls.ToArray()) call.Invoke(args);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] UnityAction _calls;

        public void AddListener(UnityAction call) => _calls += call;
        public void RemoveAllListeners() => _calls = null;

        public void Invoke()
        {
            InvokePersistent();
            _calls?.Invoke();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] UnityAction<T0> _calls;

        public void AddListener(UnityAction<T0> call) => _calls += call;
        public void RemoveListener(UnityAction<T0> call) => _calls -= call;

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            _calls?.Invoke(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        [NonSerialized] UnityAction<T0, T1> _calls;

        public void AddListener(UnityAction<T0, T1> call) => _calls += call;
        public void RemoveListener(UnityAction<T0, T1> call) => _calls -= call;

        public void Invoke(T0 arg0, T1 arg1)
        {
            InvokePersistent(arg0, arg1);
            _calls?.Invoke(arg0, arg1);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        [NonSerialized] UnityAction<T0, T1, T2> _calls;

        public void AddListener(UnityAction<T0, T1, T2> call) => _calls += call;

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            InvokePersistent(arg0, arg1, arg2);
            _calls?.Invoke(arg0, arg1, arg2);
        }
    }
}
