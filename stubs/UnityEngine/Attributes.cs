// Stand-ins for Unity's editor and serialization attributes (Unity is a host program and is not
// rebuilt); they only mark the game's fields and classes, and GameObject.AddComponent reads RequireComponent.
using System;

namespace UnityEngine
{
    public abstract class PropertyAttribute : Attribute { }

    public sealed class HideInInspector : Attribute { }

    public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }

    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }

    public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }

    public sealed class SelectionBaseAttribute : Attribute { }

    public sealed class ExecuteInEditMode : Attribute { }

    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;

        public RequireComponent(Type requiredComponent) => type = requiredComponent;
    }
}
