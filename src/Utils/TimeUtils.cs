using System;

namespace EvbeRo.Utils
{
    /// <summary>
    /// Unix timestamps in whole seconds, as the saves keep dates.
    /// </summary>
    public static class TimeUtils
    {
        public static DateTime ConvertFromUnixTimestamp(long timestamp) => DateTime.UnixEpoch.AddSeconds(timestamp);

        public static long ConvertToUnixTimestamp(this DateTime date) => (long)Math.Floor((date - DateTime.UnixEpoch).TotalSeconds);
    }
}
