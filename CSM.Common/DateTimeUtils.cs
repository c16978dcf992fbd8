using System;
using System.Collections.Generic;
using System.Globalization;

namespace CSM.Common
{
    public static class DateTimeUtils
    {
        /// <summary>
        /// The seven days of the week, starting with the current culture's first day of the week.
        /// </summary>
        public static IEnumerable<DayOfWeek> GetWeek()
        {
            var first = (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            for (var i = 0; i < 7; i++)
                yield return (DayOfWeek)((first + i) % 7);
        }
    }
}
