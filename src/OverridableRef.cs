using System;
using UnityEngine;

namespace EvbeRo
{
    public class OverridableRefAttribute : PropertyAttribute {
        public OverridableRefAttribute() {}
    }

    /// <summary>
    /// Let you to redefine the reference with the local copy. Just put the attribute above in the ScriptableWrapper.
    /// </summary>
    [Serializable]
    public class OverridableRef<T,ExternalT> 
    where T : class where ExternalT : ScriptableWrapper<T> {
        public bool      useLocalValue;
        public ExternalT reference;
        public T         value;
        
        /// <summary>
        /// When useLocalValue is set, the local value wins even if it is null. Otherwise a missing
        /// or destroyed reference gives null.
        /// </summary>
        public static implicit operator T(OverridableRef<T,ExternalT> o) {
            if (o.useLocalValue) {
                return o.value;
            }
            if (!o.reference) {
                return null;
            }
            return o.reference.data;
        }
    }
}
