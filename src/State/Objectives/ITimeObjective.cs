/*
 * Counts level time while started and forces the level to end once the limit is reached. Update
 * must be called every frame to add Unity's frame delta; it does nothing while the timer is
 * stopped.
 */
using EvbeRo.Events;
using EvbeRo.State;

using UnityEngine;

namespace EvbeRo.State.Objectives
{
    public class ITimeObjective : ILevelObjective
    {
        float time;
        float maxTime;
        public bool TimerStarted;

        public ITimeObjective(LevelInfo info)
        {
            if (info == null)
                return;

            time = 0.0f;
            // With null info maxTime stays 0, so ForceLevelEnd is true as soon as the level checks
            // it.
            maxTime = info.TimeLimit;
        }

        public float MaxTime
        {
            get { return maxTime; }
        }

        /// <summary>
        /// Current time.
        /// </summary>
        public float Time
        {
            get { return time; }
        }

        public override ObjectiveType Type
        {
            get { return ObjectiveType.Time; }
        }

        public override bool IsComplete
        {
            // Never blocks completion; the limit acts only through ForceLevelEnd.
            get { return true; }
        }

        public override bool IsActive
        {
            get { return true; }
        }

        public override void Reset()
        {
            // Also stops the timer, so Start must be called again after Reset.
            TimerStarted = false;
            time = 0.0f;
        }

        public override bool ForceLevelEnd
        {
            get { return time >= maxTime; }
        }

        public override void Start()
        {
            TimerStarted = true;
        }

        public void Stop()
        {
            TimerStarted = false;
        }

        public void Update()
        {
            if (!TimerStarted)
                return;

            // Time keeps accumulating past maxTime. Example: maxTime 60, time 59.98 plus a 0.033
            // frame gives 60.013, which ends the level.
            time += UnityEngine.Time.deltaTime;
            EventManager.Fire(new Objective_TimeTick());
            // This fires on every frame once the limit has passed, not just the first.
            if (time >= maxTime)
                EventManager.Fire(new Objective_Update());
        }
    }
}
