using System.Collections.Generic;
using EvbeRo.State;
using UnityEngine;

namespace EvbeRo.UI.Stage
{
    /// <summary>
    /// The level's timer on the stage UI; it can be paused by owner. The level clock stands still
    /// while any owner holds it, and runs again after the last one if it ran before.
    /// </summary>
    public class StageTimer : MonoBehaviour
    {
        readonly HashSet<object> owners = new HashSet<object>();
        bool resume;

        public void PauseBy(object owner)
        {
            var clock = ObjectivesController.TimeObjective;
            if (owners.Count == 0)
                resume = clock.TimerStarted;
            owners.Add(owner);
            clock.Stop();
        }

        public void UnpauseBy(object owner)
        {
            if (owners.Remove(owner) && owners.Count == 0 && resume)
                ObjectivesController.TimeObjective.Start();
        }
    }
}
