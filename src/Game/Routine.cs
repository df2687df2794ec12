/*
 * Behavior tree action that loads an external behavior asset into the character's routine tree and
 * starts it through the TargetedBehavior base. It warns when that tree is already running.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace EvbeRo.Game
{
    [TaskCategory("Calvelia")]
    [TaskDescription("Run an external behavior tree as a routine behavior")]
    public class Routine : TargetedBehavior
    {
        public ExternalBehavior behaviorAsset;
        
        public override void OnStart()
        {
            behavior = GetComponent<Character>().RoutineBehavior;
            if (behavior.ExecutionStatus == TaskStatus.Running)
            {
                Debug.LogWarning(this.gameObject.name + " : Routine action called on already running routine behavior tree. Don't do this!");
            }
            
            behavior.ExternalBehavior = behaviorAsset;
            // self is set only when the loaded tree declares that variable.
            if (behavior.GetVariable("self") != null)
            {
                behavior.SetVariableValue("self", gameObject);
            }

            base.OnStart();
        }
    }
}
