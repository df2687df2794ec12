using System;

namespace EvbeRo.State.Common
{
    /// <summary>
    /// A duration in whole milliseconds, as the state files save it.
    /// </summary>
    public struct TimeDelta
    {
        readonly long _ms;

        TimeDelta(long ms)
        {
            _ms = ms;
        }

        public static TimeDelta Zero => new TimeDelta(0);

        public static TimeDelta FromMsLong(long ms) => new TimeDelta(ms);

        public static TimeDelta FromSec(double sec) => new TimeDelta((long)(sec * 1000));

        public static TimeDelta FromSpan(TimeSpan span) => new TimeDelta((long)span.TotalMilliseconds);

        public long MsLong => _ms;

        public long Sec => _ms / 1000;

        public TimeSpan Span => TimeSpan.FromMilliseconds(_ms);

        public bool IsZero => _ms == 0;

        public static TimeDelta operator +(TimeDelta a, TimeDelta b) => new TimeDelta(a._ms + b._ms);

        /// <summary>
        /// Hours (days included), minutes and seconds: "01:05:09".
        /// </summary>
        public string Pretty => string.Format("{0:D2}:{1:D2}:{2:D2}", (int)Span.TotalHours, Span.Minutes, Span.Seconds);

        /// <summary>
        /// Days, then hours, minutes and seconds: "2:01:05:09".
        /// </summary>
        public string PrettyWithDays => string.Format("{0}:{1:D2}:{2:D2}:{3:D2}", Span.Days, Span.Hours, Span.Minutes, Span.Seconds);
    }
}
