using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvbeRo.Game
{
    /// <summary>
    /// Dictionary that Unity can serialize: the keys and values lists are what is stored, and the
    /// lookup is built from them on first use.
    /// </summary>
    [Serializable]
    public class SerializableDictionary<TKey, TValue>
    {
        [SerializeField]
        List<TKey> keys = new List<TKey>();
        [SerializeField]
        List<TValue> values = new List<TValue>();

        Dictionary<TKey, TValue> dict;

        Dictionary<TKey, TValue> Dict
        {
            get
            {
                if (dict == null)
                {
                    dict = new Dictionary<TKey, TValue>();
                    for (int i = 0; i < keys.Count; i++)
                        dict[keys[i]] = values[i];
                }
                return dict;
            }
        }

        public Dictionary<TKey, TValue>.KeyCollection Keys
        {
            get { return Dict.Keys; }
        }

        public TValue this[TKey key]
        {
            get { return Dict[key]; }
        }

        public bool ContainsKey(TKey key)
        {
            return Dict.ContainsKey(key);
        }

        public void Add(TKey key, TValue value)
        {
            Dict.Add(key, value);
            keys.Add(key);
            values.Add(value);
        }

        public void Clear()
        {
            Dict.Clear();
            keys.Clear();
            values.Clear();
        }
    }

    /// <summary>
    /// Marks a SerializableDictionary field for its inspector drawer.
    /// </summary>
    public class SerializableDictionaryAttribute : PropertyAttribute { }
}
