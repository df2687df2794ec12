// Stand-ins for Unity's editor and serialization attributes (Unity is a host program and is not
// rebuilt); they only mark the game's fields and classes.
using System;

namespace UnityEngine
{
    public abstract class PropertyAttribute : Attribute { }

    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;

        public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;

        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) =>
            m_Type1 = requiredComponent2;
    }
}
