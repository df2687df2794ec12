using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvbeRo.Game
{
    /// <summary>
    /// Characters waiting in a room for its seats, in arrival order. The current one, served
    /// first, gets "queue-ready"; when it leaves, the next one does.
    /// </summary>
    public class CharacterQueueBase<T> : MonoBehaviour where T : Character
    {
        public RoomBase room;
        public GameObject[] seats;
        public T current;

        protected LinkedList<T> queue = new LinkedList<T>();

        /// <summary>
        /// Returns whether the character has a seat.
        /// </summary>
        public virtual bool Enqueue(GameObject go)
        {
            var character = go.GetComponent<T>();
            queue.AddLast(character);
            if (!current)
                SetCurrent(character);
            return queue.Count <= seats.Length;
        }

        public virtual void Release(GameObject character)
        {
            var released = character.GetComponent<T>();
            queue.Remove(released);
            if (current == released)
                SetCurrent(queue.First != null ? queue.First.Value : null);
        }

        protected void SetCurrent(T character)
        {
            current = character;
            if (current)
                current.RoutineBehavior.SendEvent("queue-ready");
        }

        /// <summary>
        /// The first queued character, in queue order, that matches; null if none does.
        /// </summary>
        public T FindFirst(Predicate<T> match)
        {
            foreach (var character in queue)
            {
                if (match(character))
                    return character;
            }
            return null;
        }
    }

    public class CharacterQueue : CharacterQueueBase<Character> { }
}
