/*
 * Interactable that refuses every start, so a task using it fails at once; when it ends, it
 * removes its own GameObject.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

namespace EvbeRo.Game
{
    public class FailedInteractable : Interactable
    {
        public override bool OnStart(Servant servant)
        {
            return false;
        }

        public override void OnEnd(Servant servant, TaskStatus status)
        {
            base.OnEnd(servant, status);
            Destroy(gameObject);
        }
    }
}
