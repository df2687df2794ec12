/*
 * Routine order that sends a guest to the scene's GliderStation. When the behavior starts, it
 * fills the tree's variables with the station, glider pad, pre-pad and queue room. When the order
 * ends, it frees the guest's place in the station's CharacterQueue.
 */
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace EvbeRo.Game.Routines
{
    public class UseGlider : RoutineOrder
    {
        GliderStation glider;

        public override void InitBehavior(Behavior behavior)
        {
            base.InitBehavior(behavior);

            if (!glider)
            {
                // The station is looked up only while unset, then reused.
                glider = FindObjectOfType<GliderStation>();
            }

            behavior.SetVariableValue("gliderStation", glider.gameObject);
            behavior.SetVariableValue("padPosition", glider.glider.transform);
            behavior.SetVariableValue("prePadPosition", glider.prePad.transform);
            behavior.SetVariableValue("gliderRoom", glider.GetComponent<CharacterQueue>().room.gameObject);
        }

        public override void OnEnd()
        {
            base.OnEnd();

            // Release queue place
            if (glider != null)
            {
                glider.GetComponent<CharacterQueue>().Release(guest.gameObject);
            }
        }

        public override Interactable Interactable
        {
            get { return glider; }
        }
    }
}
