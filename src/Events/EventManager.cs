using System;
using System.Collections.Generic;

namespace EvbeRo.Events
{
    /// <summary>
    /// Global event bus keyed by the event's type. A handler whose owner is a destroyed Unity
    /// object is dropped instead of called.
    /// </summary>
    public static class EventManager
    {
        class Handler
        {
            public object Owner;
            public Delegate Action;
        }

        static readonly Dictionary<Type, List<Handler>> _handlers = new Dictionary<Type, List<Handler>>();

        static List<Handler> Handlers(Type type)
        {
            List<Handler> list;
            if (!_handlers.TryGetValue(type, out list))
                _handlers[type] = list = new List<Handler>();
            return list;
        }

        /// <summary>
        /// No check for duplicates: subscribing twice calls the handler twice.
        /// </summary>
        public static void Subscribe<T>(object owner, Action<T> action)
        {
            Handlers(typeof(T)).Add(new Handler { Owner = owner, Action = action });
        }

        public static void Unsubscribe<T>(Action<T> action)
        {
            Handlers(typeof(T)).RemoveAll(h => h.Action.Equals(action));
        }

        /// <summary>
        /// Removes every handler the owner subscribed, whatever the event.
        /// </summary>
        public static void UnsubscribeAll(object owner)
        {
            foreach (var list in _handlers.Values)
                list.RemoveAll(h => h.Owner == owner);
        }

        public static void Fire<T>(T e)
        {
            var list = Handlers(typeof(T));
            // A copy, so handlers may subscribe and unsubscribe while the event runs; one removed
            // meanwhile is not called.
            foreach (var h in list.ToArray())
            {
                if (!list.Contains(h))
                    continue;
                if (h.Owner is UnityEngine.Object && (UnityEngine.Object)h.Owner == null)
                    list.Remove(h);
                else
                    ((Action<T>)h.Action)(e);
            }
        }
    }
}
