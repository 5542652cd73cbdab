using System;

namespace TorneRia.Util
{
    /// <summary>
    /// Unix time in seconds, as the server sends it.
    /// </summary>
    public static class UnitTimeUtil
    {
        private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The local time of a Unix timestamp: 0 is 1970-01-01 00:00 UTC.
        /// </summary>
        public static DateTime GetDateTime(long timestamp)
        {
            return EPOCH.AddSeconds(timestamp).ToLocalTime();
        }
    }
}
