// Stand-in for Behavior Designer's GlobalVariables: the one store of variables shared by all trees.
using System.Collections.Generic;

namespace BehaviorDesigner.Runtime
{
    public class GlobalVariables
    {
        static GlobalVariables instance;
        readonly List<SharedVariable> variables = new List<SharedVariable>();

        public static GlobalVariables Instance => instance ??= new GlobalVariables();

        public void SetVariable(string name, SharedVariable item) => Variables.Set(variables, name, item);

        public void SetVariableValue(string name, object value) => Variables.SetValue(variables, name, value, "GlobalVariables");
    }
}
