using System;
using EvbeRo.State.TimeControllerImpl;

namespace EvbeRo.State
{
    /// <summary>
    /// Game time for timers: InterpolatedTime is UTC, TimeZoneTime the same moment in local time.
    /// </summary>
    public class TimeController : StateController<TimeController>
    {
        readonly ITimeCtrl _ctrl = new DeviceTimeCtrl();

        public TimeController(GameState owner) : base(owner) { }

        public override void Update()
        {
            _ctrl.Update();
        }

        public bool IsAvailable => _ctrl.IsAvailable;
        public bool IsUnavailable => _ctrl.IsUnavailable;
        public DateTime InterpolatedTime => _ctrl.InterpolatedTime;
        public DateTime TimeZoneTime => _ctrl.InterpolatedTime.ToLocalTime();
    }
}
