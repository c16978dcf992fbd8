// Stand-in for Clt, the video client's time-zone library, which no registry here serves:
// the time-zone interface and its UTC instance.
using System;

namespace Clt
{
    public interface ITimeZone
    {
        /// <summary>UTC time to wall-clock time in the zone.</summary>
        DateTime ToLocal(DateTime utc);

        /// <summary>Wall-clock time in the zone to UTC.</summary>
        DateTime FromLocal(DateTime local);
    }

    public static class TimeZones
    {
        public static ITimeZone Utc { get; } = new UtcTimeZone();

        private sealed class UtcTimeZone : ITimeZone
        {
            public DateTime ToLocal(DateTime utc)
            {
                return utc;
            }

            public DateTime FromLocal(DateTime local)
            {
                return local;
            }
        }
    }
}
