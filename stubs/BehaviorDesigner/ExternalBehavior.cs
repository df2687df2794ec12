// Stand-in for Behavior Designer's ExternalBehavior, a tree asset. Tree assets are editor data and are not
// written: code (host or test) gives the asset its root task by setting RootTask. Each Behavior running the
// asset runs its own copy of that task, made as Unity loads one: a new instance with the serialized fields
// copied, where a SharedVariable with a Name is bound to the tree's variable of that name (declared with the
// task's value when the tree has none), one without a Name is copied, and tasks held in fields, arrays or
// lists are copied the same way. The asset's own Variables are declared in the tree the same way first.
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public class ExternalBehavior : ScriptableObject
    {
        public Task RootTask { get; set; }

        public List<SharedVariable> Variables { get; } = new List<SharedVariable>();
    }
}
