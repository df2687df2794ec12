// Stand-in for Behavior Designer's shared variables: named values of a tree (Behavior), of the global
// store (GlobalVariables) or of a single task (no Name). Setting the value of a variable a store does not
// hold only logs a warning: variables are declared by the tree's tasks (see ExternalBehavior.cs) or SetVariable.
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public abstract class SharedVariable
    {
        [SerializeField] string name;

        public string Name { get => name; set => name = value; }

        public abstract void SetValue(object value);
    }

    public abstract class SharedVariable<T> : SharedVariable
    {
        [SerializeField] protected T mValue;

        public T Value { get => mValue; set => mValue = value; }

        public override void SetValue(object value) => mValue = value == null ? default : (T)value;
    }

    public class SharedGameObject : SharedVariable<GameObject> { }

    public class SharedTransform : SharedVariable<Transform> { }

    public class SharedString : SharedVariable<string> { }

    public class SharedFloat : SharedVariable<float> { }

    public class SharedObjectList : SharedVariable<List<Object>> { }

    internal static class Variables
    {
        internal static SharedVariable Find(List<SharedVariable> list, string name) => list.Find(v => v.Name == name);

        internal static void Set(List<SharedVariable> list, string name, SharedVariable item)
        {
            list.RemoveAll(v => v.Name == name);
            item.Name = name;
            list.Add(item);
        }

        internal static void SetValue(List<SharedVariable> list, string name, object value, string owner)
        {
            var variable = Find(list, name);
            if (variable == null) Debug.LogWarning(owner + " has no variable " + name);
            else variable.SetValue(value);
        }
    }
}
