// Stand-in for Behavior Designer's task attributes (editor hints: category, description, icon, tooltip,
// custom field drawer); they have no effect at run time.
using System;

namespace BehaviorDesigner.Runtime.Tasks
{
    public class TaskCategoryAttribute : Attribute { public TaskCategoryAttribute(string category) { } }

    public class TaskDescriptionAttribute : Attribute { public TaskDescriptionAttribute(string description) { } }

    public class TaskIconAttribute : Attribute { public TaskIconAttribute(string iconPath) { } }

    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    public class ObjectDrawerAttribute : Attribute { }
}
