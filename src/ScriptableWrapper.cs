/*
 * Asset types that hold one serialized value of type T in data.
 */
using UnityEngine;

namespace EvbeRo
{
    public class ScriptableWrapperBase : ScriptableObject {}

    public class ScriptableWrapper<T> : ScriptableWrapperBase {
        [SerializeField]
        public T data;
    }
}
