/*
 * Lays out timeline selection children horizontally by time. During arrange, each
 * TimelineSelectionRegion is mapped to the span between its two times, and each
 * TimelineSelectionAnchor to a column centered on its time. Both are placed against the FirstTime
 * to LastTime range, scaled across the arranged width through TimelineRenderHelper. Any other
 * child gets an empty rectangle. Changes to FirstTime or LastTime rerun arrange.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CSM.Common;

namespace CSM.Controls.TimelineControls
{
    public class TimelineSelectionPanel : Panel
    {
        /// <summary>
        /// Both defaults come from DateTime.UtcNow, read once at type initialization.
        /// </summary>
        public static readonly DependencyProperty FirstTimeProperty = DependencyProperty.Register("FirstTime", typeof (DateTime), typeof (TimelineSelectionPanel), new FrameworkPropertyMetadata(DateTime.UtcNow, FrameworkPropertyMetadataOptions.AffectsArrange));
        public static readonly DependencyProperty LastTimeProperty = DependencyProperty.Register("LastTime", typeof (DateTime), typeof (TimelineSelectionPanel), new FrameworkPropertyMetadata(DateTime.UtcNow, FrameworkPropertyMetadataOptions.AffectsArrange));

        public DateTime FirstTime
        {
            get
            {
                return (DateTime) GetValue(FirstTimeProperty);
            }
            set
            {
                SetValue(FirstTimeProperty, value);
            }
        }

        public DateTime LastTime
        {
            get
            {
                return (DateTime) GetValue(LastTimeProperty);
            }
            set
            {
                SetValue(LastTimeProperty, value);
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var childCount = Children.Count;

            for (var i = 0; i < childCount; ++i)
            {
                var child = Children[i];
                // Children are measured so that their DesiredSize is known;
                // CalculateAnchorPosition uses it for the anchor width.
                child.Measure(availableSize);
            }

            // The panel asks for no space itself and takes whatever size its parent arranges it
            // at.
            return new Size(0, 0);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var first = FirstTime;
            var last = LastTime;
            var childCount = Children.Count;

            for (var i = 0; i < childCount; ++i)
            {
                var child = Children[i];
                var rect = CalculateChildPosition(finalSize, first, last, child);
                child.Arrange(rect);
            }

            return finalSize;
        }

        private static Rect CalculateRegionPosition(Size size, DateTime first, DateTime last, TimelineSelectionRegion region)
        {
            var firstSelectionTime = region.FirstSelectionTime;
            var secondSelectionTime = region.SecondSelectionTime;

            if (firstSelectionTime == null || secondSelectionTime == null)
                return new Rect();

            // The two times may be set in either order; swapping puts the earlier one first before
            // mapping.
            if (firstSelectionTime > secondSelectionTime)
            {
                var t = secondSelectionTime;
                secondSelectionTime = firstSelectionTime;
                firstSelectionTime = t;
            }
            
            var points = TimelineRenderHelper.GetOffsetFromInterval(new TimeInterval(firstSelectionTime.Value, secondSelectionTime.Value), new TimeInterval(first, last), size);

            // A null result from the helper collapses the region to an empty rectangle.
            if (points == null)
            {
                return new Rect();
            }

            var start = points.Value.X;
            var end = points.Value.Y;
            // X and Y of the helper's result are the start and end pixel offsets. The region spans
            // them horizontally and is placed 24 pixels down, at the full panel height.
            return new Rect(start, 24, end - start, size.Height);
        }

        private static Rect CalculateAnchorPosition(Size size, DateTime first, DateTime last, TimelineSelectionAnchor anchor)
        {
            if (!anchor.Time.HasValue)
                return new Rect();

            var offset = TimelineRenderHelper.GetOffsetFromTime(anchor.Time.Value, new TimeInterval(first, last), size);
            offset -= anchor.DesiredSize.Width / 2;
            // The centered offset is clamped so that an out-of-range time parks the anchor just
            // outside an edge. With width 10 on a 200-pixel panel, an offset of 500 becomes 210
            // and one of -80 becomes -10.
            offset = Math.Max(-anchor.DesiredSize.Width, Math.Min(offset, size.Width + anchor.DesiredSize.Width));

            return new Rect(offset, 0, anchor.DesiredSize.Width, size.Height);
        }

        private static Rect CalculateChildPosition(Size size, DateTime first, DateTime last, UIElement child)
        {
            var region = child as TimelineSelectionRegion;

            if (region != null)
            {
                return CalculateRegionPosition(size, first, last, region);
            }

            var anchor = child as TimelineSelectionAnchor;

            if (anchor != null)
            {
                return CalculateAnchorPosition(size, first, last, anchor);
            }

            return new Rect();
        }
    }
}
