using System;
using System.Collections.Generic;
using System.Windows.Media;
using CSM.Common;

namespace CSM.Controls.TimelineControls
{
    /// <summary>
    /// An item of a TimelineItemsControl's Items.
    /// </summary>
    public interface ITimelineItem
    {
    }

    /// <summary>
    /// The recordings behind a TimelineItemsControl. Its Items implement this,
    /// IEnumerable&lt;ITimelineItem&gt; and INotifyCollectionChanged together.
    /// </summary>
    public interface ITimelineDataProvider
    {
        /// <summary>
        /// The recorded intervals of the type from the time on, in time order, with the gaps
        /// shorter than precision merged.
        /// </summary>
        IEnumerable<TimeInterval> GetIntervals(TimelineItemType type, DateTime from, TimeSpan precision);
    }

    public interface ITimelineBookmark
    {
        DateTime SinceTime { get; }

        /// <summary>The colour of the bookmark's glyph and tooltip.</summary>
        Color Color { get; }

        string Title { get; }

        string Description { get; }

        /// <summary>The name of the source, shown as the preview's title.</summary>
        string SourceTitle { get; }

        /// <summary>The previews of the bookmark's source.</summary>
        ITimelineImageProvider ImageProvider { get; }
    }

    public interface ITimelineImageProvider
    {
        /// <summary>
        /// Starts fetching the recorded frame nearest the time and returns at once.
        /// </summary>
        ITimelineImageRequest CreateRequest(DateTime time);
    }

    public interface ITimelineImageRequest
    {
        /// <summary>
        /// Raised on the UI thread, with the request as sender; not after Abort.
        /// </summary>
        event EventHandler<TimelineImageRequestCompletedEventArgs> Completed;

        void Abort();
    }

    public class TimelineImageRequestCompletedEventArgs : EventArgs
    {
        public TimelineImageRequestCompletedEventArgs(ImageSource image, DateTime imageTime)
        {
            Image = image;
            ImageTime = imageTime;
        }

        /// <summary>The frame, or null when there is none.</summary>
        public ImageSource Image { get; }

        /// <summary>The time of the frame.</summary>
        public DateTime ImageTime { get; }
    }
}
