// Stand-in for ViewPortRendering, the native video renderer's managed surface, which is not rebuilt:
// it keeps the values it is given, and its queries answer "nothing there".
using System;
using System.Drawing;

namespace ViewPortRendering
{
    public enum TimestampPosition
    {
        TopLeft,
        TopCenter,
        TopRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
        Custom,
    }

    public class ViewPortOsdSettings
    {
        /// <summary>Placement of the on-screen display, in normalised viewport units.</summary>
        public RectangleF Rect { get; set; }
    }

    public class ViewPortTimestampSettings : ViewPortOsdSettings
    {
        public ViewPortTimestampSettings Clone()
        {
            return (ViewPortTimestampSettings)MemberwiseClone();
        }
    }

    /// <summary>One video source shown in a viewport.</summary>
    public class ViewPortSource
    {
        public bool TimeMilliseconds { get; set; }

        public bool ShowDecoderInformation { get; set; }

        public bool WinterMood { get; set; }

        public ViewPortTimestampSettings TimestampSettings { get; set; }

        /// <summary>Id of the overlay object at a normalised point; negative for none.</summary>
        public int GetVisualObject(double x, double y)
        {
            return -1;
        }

        /// <summary>Time of the content at a normalised point; DateTime.MinValue for none.</summary>
        public DateTime GetPosTimeByPosition(double x, double y)
        {
            return DateTime.MinValue;
        }

        /// <summary>The next or previous seekable time; DateTime.MinValue for none.</summary>
        public DateTime GetPosTimeNearest(bool backward)
        {
            return DateTime.MinValue;
        }
    }

    public class ViewPortSourceFactory
    {
        public VideoClient.ViewPortWindowRender CreateViewPortWindowRender()
        {
            return new VideoClient.ViewPortWindowRender();
        }
    }
}
