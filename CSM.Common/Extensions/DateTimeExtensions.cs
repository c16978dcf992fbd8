using System;
using System.Globalization;

namespace CSM.Common.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The date and time as shown to the user: the current culture's short date and long time.
        /// </summary>
        public static string ToDateTimeString(this DateTime time)
        {
            return time.ToString("G", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The date at midnight, of the same kind.
        /// </summary>
        public static DateTime GetDatePart(this DateTime time)
        {
            return time.Date;
        }

        public static TimeSpan GetTimePart(this DateTime time)
        {
            return time.TimeOfDay;
        }

        public static string GetAbbreviatedDayName(this DayOfWeek day)
        {
            return CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedDayName(day);
        }
    }
}
