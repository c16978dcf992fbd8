/*
 * Shows a timeline tooltip with a title, time, description and an image fetched for its Time from
 * an ITimelineImageProvider. At most one image request is outstanding: a Time change starts one
 * only when none is pending. When a request completes, its result is shown, and if Time has since
 * moved by 100 milliseconds or more, a new request is made for the latest Time, so rapid changes
 * are coalesced. Closing aborts the pending request. VerticalOffset is kept at
 * VerticalOffsetAnchor minus the rendered height.
 */
using Ralsavel.Diagnostics;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CSM.Controls.Images;

namespace CSM.Controls.TimelineControls
{
    public class TimelineToolTip : ToolTip
    {
        public static DependencyProperty TitleProperty;
        public static DependencyProperty TimeProperty;
        public static DependencyProperty DescriptionProperty;
        public static DependencyProperty IsHighlightedProperty;

        public static DependencyProperty ImageProviderProperty;
        public static DependencyProperty ImageTitleProperty;
        public static DependencyProperty ImageProperty;

        static TimelineToolTip()
        {
            TitleProperty = DependencyProperty.Register("Title", typeof (string), typeof (TimelineToolTip), new FrameworkPropertyMetadata(null));
            // DateTime.MinValue is the default, and RequestImage treats it as no time, so no image
            // is requested for it.
            TimeProperty = DependencyProperty.Register("Time", typeof (DateTime), typeof (TimelineToolTip), new FrameworkPropertyMetadata(DateTime.MinValue, OnTimeChanged));
            DescriptionProperty = DependencyProperty.Register("Description", typeof (string), typeof (TimelineToolTip), new FrameworkPropertyMetadata(null));
            IsHighlightedProperty = DependencyProperty.Register("IsHighlighted", typeof (bool), typeof (TimelineToolTip), new FrameworkPropertyMetadata(false));
            ImageProviderProperty = DependencyProperty.Register("ImageProvider", typeof (ITimelineImageProvider), typeof (TimelineToolTip), new FrameworkPropertyMetadata(null));
            ImageTitleProperty = DependencyProperty.Register("ImageTitle", typeof (string), typeof (TimelineToolTip), new FrameworkPropertyMetadata(null));
            ImageProperty = DependencyProperty.Register("Image", typeof (object), typeof (TimelineToolTip), new FrameworkPropertyMetadata(null));

            // The largest gap allowed between the requested time and the returned image's time
            // before the image is replaced by the no-data placeholder.
            Precision = TimeSpan.FromSeconds(30);

            DefaultStyleKeyProperty.OverrideMetadata(typeof (TimelineToolTip), new FrameworkPropertyMetadata(typeof (TimelineToolTip)));
        }

        public TimelineToolTip()
        {
            Loaded += OnLoaded;
            SizeChanged += OnSizeChanged;
        }

        public string Title
        {
            get
            {
                return (string) GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }

        public DateTime Time
        {
            get
            {
                return (DateTime) GetValue(TimeProperty);
            }
            set
            {
                SetValue(TimeProperty, value);
            }
        }

        public string Description
        {
            get
            {
                return (string) GetValue(DescriptionProperty);
            }
            set
            {
                SetValue(DescriptionProperty, value);
            }
        }

        public bool IsHighlighted
        {
            get
            {
                return (bool) GetValue(IsHighlightedProperty);
            }
            set
            {
                SetValue(IsHighlightedProperty, value);
            }
        }

        public ITimelineImageProvider ImageProvider
        {
            get
            {
                return (ITimelineImageProvider) GetValue(ImageProviderProperty);
            }
            set
            {
                SetValue(ImageProviderProperty, value);
            }
        }

        public string ImageTitle
        {
            get
            {
                return (string) GetValue(ImageTitleProperty);
            }
            set
            {
                SetValue(ImageTitleProperty, value);
            }
        }

        public object Image
        {
            get
            {
                return GetValue(ImageProperty);
            }
            set
            {
                SetValue(ImageProperty, value);
            }
        }

        public double VerticalOffsetAnchor
        {
            get
            {
                return _verticalOffsetAnchor;
            }
            set
            {
                _verticalOffsetAnchor = value;
                UpdateVerticalOffset();
            }
        }

        protected override void OnClosed(RoutedEventArgs e)
        {
            base.OnClosed(e);

            // Detaches and aborts any pending request, so a late completion cannot set Image after
            // closing.
            ReleaseRequest();
        }

        private void UpdateVerticalOffset()
        {
            // Subtracting the height makes the tooltip end at the anchor value. With anchor 100
            // and height 40, VerticalOffset becomes 60. It is recomputed on load, size change and
            // anchor change, because ActualHeight can differ each time.
            VerticalOffset = VerticalOffsetAnchor - ActualHeight;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            UpdateVerticalOffset();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            Trace.Assert(e.NewSize.Height == ActualHeight);
            UpdateVerticalOffset();
        }

        private void RequestImage(DateTime time)
        {
            if (_request != null)
            {
                // Callers must release or complete the previous request first. OnTimeChanged and
                // OnImageRequestCompleted both make sure _request is null before calling.
                throw new InvalidOperationException();
            }

            if (time == DateTime.MinValue)
            {
                return;
            }

            var provider = ImageProvider;

            if (provider == null)
            {
                return;
            }

            var request = provider.CreateRequest(time);
            request.Completed += OnImageRequestCompleted;

            _request = request;
            // _requestedTime records the time asked for. On completion it is compared against both
            // the returned image time and the current Time.
            _requestedTime = time;
        }

        private void ReleaseRequest(bool abort = true)
        {
            if (_request == null)
            {
                return;
            }

            // Detaching the handler first means an aborted request's completion is no longer
            // delivered here.
            _request.Completed -= OnImageRequestCompleted;

            if (abort)
            {
                _request.Abort();
            }

            _request = null;
        }

        private void OnTimeChanged(DependencyPropertyChangedEventArgs e)
        {
            if (_request != null)
            {
                // While a request is pending, new times are not queued; the completion handler
                // picks up the latest Time instead.
                return;
            }

            var time = (DateTime) e.NewValue;
            RequestImage(time);
        }

        private static void OnTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var toolTip = (TimelineToolTip) d;
            toolTip.OnTimeChanged(e);
        }

        private void OnImageRequestCompleted(object sender, TimelineImageRequestCompletedEventArgs e)
        {
            // Completions from requests that were already released are ignored.
            if (sender != _request)
            {
                return;
            }

            // The request has finished, so it is released without Abort.
            ReleaseRequest(false);

            ImageSource source = e.Image;

            // Images more than Precision from the requested time are rejected. For example, a
            // request for 12:00:00 answered with an image at 12:00:45 differs by 45 seconds, which
            // is over 30, so the no-data image is shown.
            if ((e.ImageTime - _requestedTime).Duration() > Precision)
            {
                source = null;
            }

            if (source != null)
            {
                SetCurrentValue(ImageProperty, e.Image);
            }
            else
            {
                SetCurrentValue(ImageProperty, NoDataImage.Instance);
            }

            var time = Time;
            var difference = (time - _requestedTime).Duration();
            var delay = TimeSpan.FromMilliseconds(100);

            // If Time is within 100 ms of what was just fetched, no follow-up request is made;
            // otherwise the latest Time is requested.
            if (difference < delay)
            {
                return;
            }

            RequestImage(time);
        }

        private DateTime _requestedTime = DateTime.MinValue;
        private ITimelineImageRequest _request;
        private double _verticalOffsetAnchor;
        private static readonly TimeSpan Precision;
    }
}
