using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvbeRo.Game
{
    /// <summary>
    /// Characters waiting in a room for its seats, in arrival order.
    /// </summary>
    public class CharacterQueueBase<T> : MonoBehaviour where T : Character
    {
        public RoomBase room;
        public GameObject[] seats;
        public T current;

        protected LinkedList<T> queue = new LinkedList<T>();

        public virtual bool Enqueue(GameObject go)
        {
            throw new NotImplementedException();
        }

        public virtual void Release(GameObject character)
        {
            throw new NotImplementedException();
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
