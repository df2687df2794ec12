using System;

namespace EvbeRo.State.TimeControllerImpl
{
    /// <summary>
    /// The device clock: the game has no time server, so the time is always available.
    /// </summary>
    internal class DeviceTimeCtrl : ITimeCtrl
    {
        public void Update() { }
        public bool IsAvailable => true;
        public bool IsUnavailable => false;
        public DateTime ServerTime => DateTime.UtcNow;
        public DateTime InterpolatedTime => DateTime.UtcNow;
    }
}
