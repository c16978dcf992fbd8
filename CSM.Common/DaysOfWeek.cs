using System;

namespace CSM.Common
{
    /// <summary>
    /// A set of weekdays, one bit a day.
    /// </summary>
    [Flags]
    public enum DaysOfWeek
    {
        NoDays = 0,
        Monday = 1,
        Tuesday = 2,
        Wednesday = 4,
        Thursday = 8,
        Friday = 16,
        Saturday = 32,
        Sunday = 64,
    }
}
