using System;

namespace CSM.Common
{
    public class TimeInterval
    {
        public TimeInterval(DateTime firstTime, DateTime lastTime)
        {
            FirstTime = firstTime;
            LastTime = lastTime;
        }

        public DateTime FirstTime { get; }

        public DateTime LastTime { get; }

        public TimeSpan Length
        {
            get { return LastTime - FirstTime; }
        }
    }
}
