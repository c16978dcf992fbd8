using System;
using System.Windows;
using CSM.Common;

namespace CSM.Controls.TimelineControls
{
    public static class TimelineRenderHelper
    {
        /// <summary>
        /// The x pixel of the time across the width of size, for the visible range; not clamped.
        /// </summary>
        public static double GetOffsetFromTime(this DateTime time, TimeInterval range, Size size)
        {
            var length = range.Length.Ticks;
            if (length <= 0)
                return 0;
            return (double)(time - range.FirstTime).Ticks / length * size.Width;
        }

        public static double GetOffsetFromTime(this DateTime time, DateTime firstTime, DateTime lastTime, Size size)
        {
            return time.GetOffsetFromTime(new TimeInterval(firstTime, lastTime), size);
        }

        /// <summary>
        /// The start (X) and end (Y) pixels of the interval across the width of size, clamped to
        /// it; null when the interval lies wholly outside the visible range.
        /// </summary>
        public static Point? GetOffsetFromInterval(this TimeInterval interval, TimeInterval range, Size size)
        {
            if (range.Length <= TimeSpan.Zero || interval.LastTime < range.FirstTime || interval.FirstTime > range.LastTime)
                return null;

            var start = Math.Max(0, interval.FirstTime.GetOffsetFromTime(range, size));
            var end = Math.Min(size.Width, interval.LastTime.GetOffsetFromTime(range, size));
            return new Point(start, end);
        }
    }
}
