/*
 * Counts down from a configured number each time the level behaviour raises the named event, and
 * completes when the count reaches zero. The objective type is parsed from the event name. Start
 * must be called for any counting to happen.
 */
using System;
using EvbeRo.Events;
using EvbeRo.Game;
using UnityEngine;

namespace EvbeRo.State.Objectives
{
    public class ICustomEventObjective : ILevelObjective
    {
        bool isComplete;
        int count;
        string eventName;
        private ObjectiveType type;

        public int maxCount;

        public int Count
        {
            get { return count; }
            set
            {
                count = value;
                EventManager.Fire(new Objective_OnCustomCountChange(count));
                EventManager.Fire(new Objective_Update(Type));
            }
        }

        public string EventName
        {
            get { return eventName; }
            set { eventName = value; }
        }


        public ICustomEventObjective(LevelInfo info)
        {
            // With null info every field keeps its default, count stays 0 and IsActive is false.
            if (info == null)
                return;

            isComplete = false;
            count = info.Custom.Count;
            // maxCount keeps the starting count; later decrements change only count.
            maxCount = count;
            eventName = info.Custom.EventName;

            // The parse result is ignored; when the name matches no ObjectiveType member, type
            // gets the enum's default value.
            Enum.TryParse(eventName, out type);
        }

        /// <summary>
        /// Each decrement goes through the setter, so both the count-change and update events fire.
        /// The last one completes the objective; later firings leave the count at zero.
        /// </summary>
        void OnCustomEvent()
        {
            if (count <= 0)
                return;
            // The flag is set before the decrement, so listeners of the events fired by the setter
            // already see completion. Example: count 1 makes isComplete true, then Count becomes
            // 0.
            isComplete = count <= 1;
            Count--;
        }

        public override ObjectiveType Type => type;

        public override bool IsComplete
        {
            get { return isComplete; }
        }

        public override void Reset()
        {
            // Only the completion flag is cleared; count is not restored, so an objective that
            // reached zero stays inactive.
            isComplete = false;
        }

        public override void Start()
        {
            // Hooks OnCustomEvent to the event name through LevelDirector.
            LevelDirector.Instance.Behavior.RegisterEvent(eventName, OnCustomEvent);
        }

        public override bool IsActive => count > 0 && Type != ObjectiveType.None;

        public override bool AllowToContinue
        {
            get { return true; }
        }
    }
}
