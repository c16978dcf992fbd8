/*
 * Draws a horizontal timeline strip for the span FirstTime to LastTime: coloured bars per item
 * type, bookmark glyphs, a selection band and a title, all painted directly in OnRender rather
 * than through child elements. Item intervals are pulled at render time from the Items value,
 * which must also be an ITimelineDataProvider, at a precision derived from the pixel width.
 * Bookmarks are mirrored into a list of pooled BookmarkVisual objects that follows the bound
 * collection's change notifications, and their x positions are cached and recomputed only after
 * the time span or size changes. Mouse input turns pixel positions into times for the bound
 * commands, hit-tests bookmarks for the click commands, and drives a single reused tooltip.
 */
namespace CSM.Controls.TimelineControls
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;

    using CSM.Common;
    using CSM.Common.Extensions;
    using CSM.Controls.Behaviors;

    using Ralsavel.Diagnostics;

    using Clt;

    /// <summary>
    /// Derives from FrameworkElement rather than a templated control, so every visual part is drawn
    /// by hand in OnRender and each property that changes the picture must carry AffectsRender or
    /// call InvalidateVisual itself.
    /// </summary>
    public class TimelineItemsControl : FrameworkElement
    {
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register(
            "Foreground",
            typeof(Brush),
            typeof(TimelineItemsControl),
            new FrameworkPropertyMetadata(
                new SolidColorBrush(Color.FromRgb(61, 61, 61)),
                FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register(
            "BorderBrush",
            typeof(Brush),
            typeof(TimelineItemsControl),
            new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(61, 61, 61)),
                                          FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The DateTime.UtcNow default is evaluated once, when the type is initialised, and shared
        /// by every instance; with FirstTime and LastTime both left at that value the span has zero
        /// length and DrawItems draws nothing. Changes also mark the cached bookmark offsets as
        /// stale through OnTimeChanged.
        /// </summary>
        public static readonly DependencyProperty FirstTimeProperty = DependencyProperty.Register(
            "FirstTime",
            typeof(DateTime),
            typeof(TimelineItemsControl),
            new FrameworkPropertyMetadata(DateTime.UtcNow,
                                          FrameworkPropertyMetadataOptions.AffectsRender,
                                          OnTimeChanged));

        public static readonly DependencyProperty LastTimeProperty = DependencyProperty.Register(
            "LastTime",
            typeof(DateTime),
            typeof(TimelineItemsControl),
            new FrameworkPropertyMetadata(DateTime.UtcNow,
                                          FrameworkPropertyMetadataOptions.AffectsRender,
                                          OnTimeChanged));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text",
            typeof(string),
            typeof(TimelineItemsControl),
            new FrameworkPropertyMetadata(string.Empty,
                                          FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty IsTextVisibleProperty = DependencyProperty.Register(
            "IsTextVisible",
            typeof(bool),
            typeof(TimelineItemsControl),
            new FrameworkPropertyMetadata(true,
                                          FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The value must implement INotifyCollectionChanged, because OnItemsChanged casts it to
        /// subscribe, and ITimelineDataProvider, because DrawItems casts it to fetch intervals; a
        /// value lacking either throws an InvalidCastException.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register(
            "Items",
            typeof(IEnumerable<ITimelineItem>),
            typeof(TimelineItemsControl),
            new FrameworkPropertyMetadata(null,
                                          FrameworkPropertyMetadataOptions.AffectsRender,
                                          OnItemsChanged));

        /// <summary>
        /// The value must implement INotifyCollectionChanged; OnBookmarksChanged subscribes to it
        /// and rebuilds the bookmark visuals from it.
        /// </summary>
        public static readonly DependencyProperty BookmarksProperty = DependencyProperty.Register(
            "Bookmarks",
            typeof(IEnumerable<ITimelineBookmark>),
            typeof(TimelineItemsControl),
            new FrameworkPropertyMetadata(null,
                                          FrameworkPropertyMetadataOptions.AffectsRender,
                                          OnBookmarksChanged));

        /// <summary>
        /// Carries no AffectsRender because it only feeds the tooltip preview shown in Anywhere
        /// mode when the pointer is not over a bookmark.
        /// </summary>
        public static DependencyProperty ImageProviderProperty = DependencyProperty.Register(
            "ImageProvider",
            typeof(ITimelineImageProvider),
            typeof(TimelineItemsControl),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Receives the DateTime under the pointer; see OnMouseUpDownCommand for which mouse events
        /// select this command.
        /// </summary>
        public static readonly DependencyProperty MouseDownCommandProperty = DependencyProperty.Register(
            "MouseDownCommand",
            typeof(ICommand),
            typeof(TimelineItemsControl),
            new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty MouseUpCommandProperty = DependencyProperty.Register(
            "MouseUpCommand",
            typeof(ICommand),
            typeof(TimelineItemsControl),
            new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty BookmarkClickCommandProperty = DependencyProperty.Register(
            "BookmarkClickCommand",
            typeof(ICommand),
            typeof(TimelineItemsControl),
            new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty BookmarkDoubleClickCommandProperty = DependencyProperty.Register(
            "BookmarkDoubleClickCommand",
            typeof(ICommand),
            typeof(TimelineItemsControl),
            new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty BookmarkPenBrushProperty = DependencyProperty.Register(
            "BookmarkPenBrush",
            typeof(Brush),
            typeof(TimelineItemsControl),
            new FrameworkPropertyMetadata(new SolidColorBrush(Colors.White),
                                          FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The callback copies only the colour into the per-type style, and the value must be a
        /// SolidColorBrush or the cast in the callback throws. Property callbacks fire only on a
        /// change, so until a brush is assigned the colour drawn is the one in
        /// DefaultItemTypeVisualStyles, not this metadata default.
        /// </summary>
        public static readonly DependencyProperty VideoItemBrushProperty = DependencyProperty.Register(
            "VideoItemBrush",
            typeof(Brush),
            typeof(TimelineItemsControl),
            new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(204, 204, 204)),
                                          FrameworkPropertyMetadataOptions.AffectsRender,
                                          OnVideoItemBrushChanged));

        public static readonly DependencyProperty AudioItemBrushProperty = DependencyProperty.Register(
            "AudioItemBrush",
            typeof(Brush),
            typeof(TimelineItemsControl),
            new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(0, 110, 255)),
                                          FrameworkPropertyMetadataOptions.AffectsRender,
                                          OnAudioItemBrushChanged));

        public static readonly DependencyProperty MotionItemBrushProperty = DependencyProperty.Register(
            "MotionItemBrush",
            typeof(Brush),
            typeof(TimelineItemsControl),
            new FrameworkPropertyMetadata(new SolidColorBrush(Colors.Cyan),
                                          FrameworkPropertyMetadataOptions.AffectsRender,
                                          OnMotionItemBrushChanged));

        public static readonly DependencyProperty ExternalDataItemBrushProperty = DependencyProperty.Register(
            "ExternalDataItemBrush",
            typeof(Brush),
            typeof(TimelineItemsControl),
            new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(0, 84, 71)),
                                          FrameworkPropertyMetadataOptions.AffectsRender,
                                          OnExternalDataItemBrushChanged));

        public static readonly DependencyProperty VcaItemBrushProperty = DependencyProperty.Register(
            "VcaItemBrush",
            typeof(Brush),
            typeof(TimelineItemsControl),
            new FrameworkPropertyMetadata(new SolidColorBrush(Colors.White),
                                          FrameworkPropertyMetadataOptions.AffectsRender,
                                          OnVcaItemBrushChanged));

        public static readonly DependencyProperty EventHighlightingBrushProperty = DependencyProperty.Register(
            "EventHighlightingBrush",
            typeof(Brush),
            typeof(TimelineItemsControl),
            new FrameworkPropertyMetadata(new SolidColorBrush(Colors.Red),
                                          FrameworkPropertyMetadataOptions.AffectsRender,
                                          OnEventHighlightingBrushChanged));

        public static readonly DependencyProperty TextBackgroundBrushProperty = DependencyProperty.Register(
            "TextBackgroundBrush",
            typeof(Brush),
            typeof(TimelineItemsControl),
            new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromArgb(88, 0, 0, 0)),
                                          FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty TextForegroundBrushProperty = DependencyProperty.Register(
            "TextForegroundBrush",
            typeof(Brush),
            typeof(TimelineItemsControl),
            new FrameworkPropertyMetadata(
                new SolidColorBrush(Colors.White),
                FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty IsHighlightedProperty = DependencyProperty.Register(
            "IsHighlighted",
            typeof(bool),
            typeof(TimelineItemsControl),
            new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty TooltipAppearanceModeProperty = DependencyProperty.Register(
            "TooltipAppearanceMode",
            typeof(TimelineTooltipAppearanceMode),
            typeof(TimelineItemsControl),
            new FrameworkPropertyMetadata(TimelineTooltipAppearanceMode.Anywhere));

        public static readonly DependencyProperty ShowSelectionRegionProperty = DependencyProperty.Register(
            "ShowSelectionRegion",
            typeof(bool),
            typeof(TimelineItemsControl),
            new FrameworkPropertyMetadata(
                true,
                FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The selection band needs both ends set; they may be given in either order, since
        /// DrawSelectionRegion swaps them when reversed.
        /// </summary>
        public static readonly DependencyProperty FirstSelectionTimeProperty = DependencyProperty.Register(
            "FirstSelectionTime",
            typeof(DateTime?),
            typeof(TimelineItemsControl),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty SecondSelectionTimeProperty = DependencyProperty.Register(
            "SecondSelectionTime",
            typeof(DateTime?),
            typeof(TimelineItemsControl),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Shares the property already defined on DateTimePresentation, adding only AffectsRender
        /// so a time zone change repaints this control.
        /// </summary>
        public static readonly DependencyProperty TimeZoneProperty = DateTimePresentation.TimeZoneProperty.AddOwner(typeof(TimelineItemsControl), new FrameworkPropertyMetadata
        {
            AffectsRender = true
        });

        /// <summary>
        /// Per-instance copies of the static default styles, so brush changes on one control never
        /// touch the shared defaults or another control.
        /// </summary>
        private readonly Dictionary<TimelineItemType, ItemTypeVisualStyle> _itemTypeVisualStyles = new Dictionary<TimelineItemType, ItemTypeVisualStyle>();
        /// <summary>
        /// Pool of BookmarkVisual objects reused across rebuilds of the bookmark list.
        /// </summary>
        private readonly BookmarkVisualCache _bookmarksCache = new BookmarkVisualCache();
        /// <summary>
        /// Draw order is list order, and hit testing walks it in reverse so the glyph drawn last,
        /// and so on top, wins.
        /// </summary>
        private readonly List<BookmarkVisual> _bookmarks = new List<BookmarkVisual>();
        /// <summary>
        /// Set when the time span or render size changes; DrawBookmarks then recomputes every
        /// cached offset once and clears it.
        /// </summary>
        private bool _invalidateBookmarksPosition;
        private readonly TimelineToolTip _toolTip;
        /// <summary>
        /// Lets UpdateTooltip skip refilling the tooltip while the pointer stays over the same
        /// bookmark.
        /// </summary>
        private BookmarkVisual _hoveredBookmarkVisual;
        /// <summary>
        /// False after a press and set by each move while the mouse is captured;
        /// OnMouseLeftButtonUp reads it to decide whether to send a command at release.
        /// </summary>
        private bool _sendMouseUpCommand;

        private static readonly Typeface Typeface;
        private static readonly double FontSize;
        /// <summary>
        /// Paint order of the item bars: later entries are drawn over earlier ones where their bars
        /// overlap.
        /// </summary>
        private static readonly List<TimelineItemType> ItemTypeOrders;
        private static readonly Dictionary<TimelineItemType, ItemTypeVisualStyle> DefaultItemTypeVisualStyles;
        private static readonly Brush Background = Brushes.Transparent;
        private static readonly Brush SelectionRegionBrush;

        static TimelineItemsControl()
        {
            // Frozen so the one static brush can be shared by every instance.
            SelectionRegionBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#28ffffff"));
            SelectionRegionBrush.Freeze();

            // Points the default style lookup at this type instead of the FrameworkElement base.
            DefaultStyleKeyProperty.OverrideMetadata(typeof (TimelineItemsControl), new FrameworkPropertyMetadata(typeof (TimelineItemsControl)));
            Typeface = new Typeface(new FontFamily("Segoe UI"), FontStyles.Normal, FontWeights.Normal, FontStretches.ExtraCondensed);
            FontSize = 12;
            ItemTypeOrders = new List<TimelineItemType>
                {
                    TimelineItemType.ExternalData,
                    TimelineItemType.Audio,
                    TimelineItemType.Video,
                    TimelineItemType.Motion,
                    TimelineItemType.Vca,
                    TimelineItemType.EventHighlighting,
                };
            // Heights are in pixels and bars are centred on the strip's midline, so the tallest
            // bars, ExternalData and EventHighlighting at 27, sit behind the thinner ones drawn
            // after them. A third argument below 1 makes DrawItems push that opacity for the whole
            // type.
            DefaultItemTypeVisualStyles = new Dictionary<TimelineItemType, ItemTypeVisualStyle>
                {
                    { TimelineItemType.Video, new ItemTypeVisualStyle(3, Color.FromRgb(204, 204, 204)) },
                    { TimelineItemType.Motion, new ItemTypeVisualStyle(9, Colors.Cyan, 0.65) },
                    { TimelineItemType.Audio, new ItemTypeVisualStyle(15, Color.FromRgb(0, 109, 255), 0.65) },
                    { TimelineItemType.Vca, new ItemTypeVisualStyle(21, Colors.White, 0.65) },
                    { TimelineItemType.ExternalData, new ItemTypeVisualStyle(27, Color.FromRgb(0, 84, 71)) },
                    { TimelineItemType.EventHighlighting, new ItemTypeVisualStyle(27, Colors.Red, 0.65) },
                };
        }

        public TimelineItemsControl()
        {
            // Renders the control into a cached bitmap, so repeated composition does not re-run
            // the drawing instructions until the visual is invalidated.
            CacheMode = new BitmapCache { SnapsToDevicePixels = true, EnableClearType = true };
            ClipToBounds = true;
            // Copies through the copy constructor, which builds a fresh brush and pen, so later
            // SetBrush calls on this instance leave the static defaults alone.
            foreach (var kvp in DefaultItemTypeVisualStyles)
            {
                _itemTypeVisualStyles[kvp.Key] = new ItemTypeVisualStyle(kvp.Value);
            }
            // One tooltip is created per control and reused; absolute placement means
            // UpdateTooltip supplies screen coordinates itself.
            _toolTip = new TimelineToolTip
            {
                Placement = PlacementMode.Absolute,
                PlacementTarget = this,
            };
            // Needed to release mouse capture if the control is hidden mid-drag.
            IsVisibleChanged += OnIsVisibleChanged;
        }

        public Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        public Brush BorderBrush
        {
            get { return (Brush)GetValue(BorderBrushProperty); }
            set { SetValue(BorderBrushProperty, value); }
        }

        public Brush TextBackgroundBrush
        {
            get { return (Brush)GetValue(TextBackgroundBrushProperty); }
            set { SetValue(TextBackgroundBrushProperty, value); }
        }

        public Brush TextForegroundBrush
        {
            get { return (Brush)GetValue(TextForegroundBrushProperty); }
            set { SetValue(TextForegroundBrushProperty, value); }
        }

        public Brush BookmarkPenBrush
        {
            get { return (Brush)GetValue(BookmarkPenBrushProperty); }
            set { SetValue(BookmarkPenBrushProperty, value); }
        }

        public Brush VideoItemBrush
        {
            get { return (Brush)GetValue(VideoItemBrushProperty); }
            set { SetValue(VideoItemBrushProperty, value); }
        }

        public Brush AudioItemBrush
        {
            get { return (Brush)GetValue(AudioItemBrushProperty); }
            set { SetValue(AudioItemBrushProperty, value); }
        }

        public Brush MotionItemBrush
        {
            get { return (Brush)GetValue(MotionItemBrushProperty); }
            set { SetValue(MotionItemBrushProperty, value); }
        }

        public Brush ExternalDataItemBrush
        {
            get { return (Brush)GetValue(ExternalDataItemBrushProperty); }
            set { SetValue(ExternalDataItemBrushProperty, value); }
        }

        public Brush VcaItemBrush
        {
            get { return (Brush)GetValue(VcaItemBrushProperty); }
            set { SetValue(VcaItemBrushProperty, value); }
        }

        public Brush EventHighlightingBrush
        {
            get { return (Brush)GetValue(EventHighlightingBrushProperty); }
            set { SetValue(EventHighlightingBrushProperty, value); }
        }

        public DateTime FirstTime
        {
            get { return (DateTime)GetValue(FirstTimeProperty); }
            set { SetValue(FirstTimeProperty, value); }
        }

        public DateTime LastTime
        {
            get { return (DateTime)GetValue(LastTimeProperty); }
            set { SetValue(LastTimeProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsTextVisible
        {
            get { return (bool)GetValue(IsTextVisibleProperty); }
            set { SetValue(IsTextVisibleProperty, value); }
        }

        public IEnumerable<ITimelineItem> Items
        {
            get { return (IEnumerable<ITimelineItem>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        public IEnumerable<ITimelineBookmark> Bookmarks
        {
            get { return (IEnumerable<ITimelineBookmark>)GetValue(BookmarksProperty); }
            set { SetValue(BookmarksProperty, value); }
        }

        public ITimelineImageProvider ImageProvider
        {
            get { return (ITimelineImageProvider)GetValue(ImageProviderProperty); }
            set { SetValue(ImageProviderProperty, value); }
        }

        public ICommand MouseDownCommand
        {
            get { return (ICommand)GetValue(MouseDownCommandProperty); }
            set { SetValue(MouseDownCommandProperty, value); }
        }

        public ICommand MouseUpCommand
        {
            get { return (ICommand)GetValue(MouseUpCommandProperty); }
            set { SetValue(MouseUpCommandProperty, value); }
        }

        public ICommand BookmarkClickCommand
        {
            get { return (ICommand)GetValue(BookmarkClickCommandProperty); }
            set { SetValue(BookmarkClickCommandProperty, value); }
        }

        public ICommand BookmarkDoubleClickCommand
        {
            get { return (ICommand)GetValue(BookmarkDoubleClickCommandProperty); }
            set { SetValue(BookmarkDoubleClickCommandProperty, value); }
        }

        public bool IsHighlighted
        {
            get { return (bool)GetValue(IsHighlightedProperty); }
            set { SetValue(IsHighlightedProperty, value); }
        }

        public TimelineTooltipAppearanceMode TooltipAppearanceMode
        {
            get { return (TimelineTooltipAppearanceMode)GetValue(TooltipAppearanceModeProperty); }
            set { SetValue(TooltipAppearanceModeProperty, value); }
        }

        public bool ShowSelectionRegion
        {
            get { return (bool)GetValue(ShowSelectionRegionProperty); }
            set { SetValue(ShowSelectionRegionProperty, value); }
        }

        public DateTime? FirstSelectionTime
        {
            get { return (DateTime?)GetValue(FirstSelectionTimeProperty); }
            set { SetValue(FirstSelectionTimeProperty, value); }
        }

        public DateTime? SecondSelectionTime
        {
            get { return (DateTime?)GetValue(SecondSelectionTimeProperty); }
            set { SetValue(SecondSelectionTimeProperty, value); }
        }

        public ITimeZone TimeZone
        {
            get { return (ITimeZone)GetValue(TimeZoneProperty); }
            set { SetValue(TimeZoneProperty, value); }
        }

        /// <summary>
        /// Paints in layers, each over the previous one: transparent background, top border, centre
        /// bar, item bars, bookmarks, selection band, title.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            var renderSize = RenderSize;
            // A transparent brush, unlike a null one, makes the whole area receive mouse input, so
            // clicks between bars still reach the handlers.
            dc.DrawRectangle(Background, null, new Rect(renderSize));

            var borderPen = new Pen(BorderBrush, 1);
            // The guideline and the 0.5 y offset place the 1-pixel border on whole device pixels
            // so it is not blurred across two rows.
            dc.PushGuidelineSet(new GuidelineSet(new double[0], new[] { 0, renderSize.Height }));
            dc.DrawLine(borderPen, new Point(0, 0.5), new Point(renderSize.Width, 0.5));
            dc.Pop();

            // Stops before anything divides by the width; GetItemsPrecision divides by it and a
            // zero width would give an infinite precision.
            if (renderSize.Width < 0.000001)
                return;

            // A 3-pixel bar centred vertically: for a height of 40 it spans y 18.5 to 21.5.
            dc.DrawRectangle(Foreground, null, new Rect(new Point(0, renderSize.Height/2 - 1.5), new Size(renderSize.Width, 3)));

            int itemsCount, rectDrawn;
            DrawItems(renderSize, dc, out itemsCount, out rectDrawn);

            int bookmarksDrawn;
            DrawBookmarks(renderSize, dc, out bookmarksDrawn);

            DrawSelectionRegion(renderSize, dc);
            DrawTitle(dc);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Bookmark x positions depend on the width, so they are flagged stale before the
            // repaint that follows.
            _invalidateBookmarksPosition = true;
            InvalidateVisual();
        }

        /// <summary>
        /// Marks the event handled so containers do not act on the same press. A hit on a bookmark
        /// runs only the bookmark commands; ClickCount 1 is a click, 2 a double click, and 3 or
        /// more does nothing.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            e.Handled = true;
            var visual = BookmarkHitTest(e.GetPosition(this));
            if (visual != null)
            {
                switch (e.ClickCount)
                {
                    case 1:
                        OnBookmarkClickCommand(visual.Bookmark);
                        break;
                    case 2:
                        OnBookmarkDoubleClickCommand(visual.Bookmark);
                        break;
                }
            }
            else
            {
                // Capturing the subtree keeps move and release events coming here while the
                // pointer is dragged outside the bounds.
                Mouse.Capture(this, CaptureMode.SubTree);
                // Passing false selects MouseUpCommand. With no movement, that press-time call is
                // the only command sent; after any captured move, MouseUpCommand runs again at the
                // release point.
                OnMouseUpDownCommand(e.GetPosition(this), false);
                _sendMouseUpCommand = false;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Only after at least one captured move since the press, so a plain click does not run
            // MouseUpCommand twice.
            if (_sendMouseUpCommand)
                OnMouseUpDownCommand(e.GetPosition(this), false);

            // Releases capture even when no command was sent, so later mouse events return to
            // normal routing.
            Mouse.Capture(null);
            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Runs on every move, captured or not, so the tooltip follows the pointer during hover
            // as well as during a drag.
            UpdateTooltip(e.GetPosition(this));
            if (Mouse.Captured != this)
                return;

            // While dragging with the button held, each move runs MouseDownCommand with the time
            // under the pointer.
            OnMouseUpDownCommand(e.GetPosition(this), true);
            _sendMouseUpCommand = true;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            CloseTooltip();
        }

        /// <summary>
        /// Converts the x position to a time and runs the chosen command only when it is bound and
        /// CanExecute accepts that time; down true selects MouseDownCommand and false selects
        /// MouseUpCommand.
        /// </summary>
        protected virtual void OnMouseUpDownCommand(Point position, bool down)
        {
            var command = down ? MouseDownCommand : MouseUpCommand;

            if (command == null)
                return;

            var time = GetTimeFromOffset(position.X);

            if (!command.CanExecute(time))
                return;

            command.Execute(time);
        }

        /// <summary>
        /// Passes the bookmark object itself, not a time, to CanExecute and Execute.
        /// </summary>
        protected virtual void OnBookmarkClickCommand(ITimelineBookmark bookmark)
        {
            var command = BookmarkClickCommand;
            if (command == null)
                return;

            if (!command.CanExecute(bookmark))
                return;

            command.Execute(bookmark);
        }

        protected virtual void OnBookmarkDoubleClickCommand(ITimelineBookmark bookmark)
        {
            var command = BookmarkDoubleClickCommand;
            if (command == null)
                return;

            if (!command.CanExecute(bookmark))
                return;

            command.Execute(bookmark);
        }

        private static void DrawRect(DrawingContext dc, ItemTypeVisualStyle style, Rect rect)
        {
            dc.DrawRectangle(style.Brush, style.Pen, rect);
        }

        /// <summary>
        /// Sets the coarsest time step the provider may merge at, about three pixels' worth of time
        /// and never below one second. Example: 3600 seconds over 1000 pixels gives 3.6 × 3 = 10.8
        /// seconds; 60 seconds over 600 pixels gives 0.3 seconds, raised to 1.
        /// </summary>
        private TimeSpan GetItemsPrecision(Size renderSize, TimeSpan length)
        {
            try
            {
                var seconds = (length.TotalSeconds/renderSize.Width)*3;
                return TimeSpan.FromSeconds(seconds > 1 ? seconds : 1);
            }
            catch (Exception e)
            {
                // Logs the span and size that caused the failure, then rethrows so the render
                // still fails.
                Trace.Write("Error while calculating precision: {0}. " + "(FirstTime {1}, LastTime {2}, RenderSize {3})",
                            e.Message,
                            FirstTime,
                            LastTime,
                            renderSize);
                throw;
            }
        }

        /// <summary>
        /// For each item type in ItemTypeOrders, asks the provider for intervals at the computed
        /// precision, converts them to pixel ranges and merges runs that touch or sit one pixel
        /// apart into a single rectangle. The out counts are the intervals seen and the rectangles
        /// actually drawn.
        /// </summary>
        private void DrawItems(Size renderSize, DrawingContext dc, out int itemsCount, out int rectDrawn)
        {
            itemsCount = 0;
            rectDrawn = 0;
            var itemsProvider = Items;
            if (itemsProvider == null)
                return;

            // Items is declared as an item enumerable but is read here through
            // ITimelineDataProvider, which is where the intervals come from.
            var provider = ((ITimelineDataProvider)itemsProvider);

            var interval = new TimeInterval(FirstTime, LastTime);
            var length = interval.Length;

            // Covers equal and reversed times, which would otherwise give a zero or negative
            // precision and offsets.
            if (length <= TimeSpan.Zero)
                return;

            var precision = GetItemsPrecision(renderSize, length);

            foreach (var itemType in ItemTypeOrders)
            {
                var style = _itemTypeVisualStyles[itemType];

                // Centres the bar: on a 40-pixel strip a 15-pixel Audio bar starts at y 12.5.
                double y = renderSize.Height/2 - style.Height/2;

                bool opacityPushed = false;
                // The 0.999 threshold skips an opacity layer for fully opaque styles; a pushed
                // layer must be popped after the type's last rectangle.
                if(style.Opacity < 0.999) {
                    opacityPushed = true;
                    dc.PushOpacity(style.Opacity);
                }

                var aggregatedRect = Rect.Empty;
                foreach (var itemInterval in provider.GetIntervals(itemType, interval.FirstTime, precision))
                {
                    ++itemsCount;
                    var offsets = itemInterval.GetOffsetFromInterval(interval, renderSize);
                    // A null result means the interval yields no pixel range, so it is counted but
                    // not drawn.
                    if (offsets == null)
                        continue;

                    // Flooring to whole pixels keeps edges crisp and lets the one-pixel merge test
                    // work on integers.
                    var min = (int) Math.Floor(offsets.Value.X);
                    var max = (int) Math.Floor(offsets.Value.Y);

                    var rect = new Rect(new Point(min, y), new Size(max - min, style.Height));
                    if (!aggregatedRect.IsEmpty)
                    {
                        // Shifting a copy left by one pixel makes a run that ends where the next
                        // begins, or one pixel before it, count as overlapping. Example: a run
                        // ending at x 20 and a new rect from 21 gives a test rect from 20, which
                        // touches and merges; a new rect from 22 starts a new run.
                        var testRect = new Rect(rect.TopLeft, rect.Size) {X = rect.X - 1};
                        if (testRect.IntersectsWith(aggregatedRect))
                        {
                            aggregatedRect.Union(rect);
                        }
                        else
                        {
                            // The current run is finished: draw it and start a new run from this
                            // rect. Only the latest run is checked, so merging follows the order
                            // the provider yields intervals.
                            DrawRect(dc, style, aggregatedRect);
                            ++rectDrawn;
                            aggregatedRect = rect;
                        }
                    }
                    else
                    {
                        aggregatedRect = rect;
                    }
                }

                // Flushes the last pending run, which the loop never draws itself.
                if (!aggregatedRect.IsEmpty)
                {
                    DrawRect(dc, style, aggregatedRect);
                    ++rectDrawn;
                }
                if (opacityPushed) {
                    dc.Pop();
                }
            }
        }

        /// <summary>
        /// Recomputes cached offsets only when flagged, then draws every visual; the out count
        /// includes only glyphs that were not culled as off-screen.
        /// </summary>
        private void DrawBookmarks(Size renderSize, DrawingContext dc, out int bookmarksDrawn)
        {
            bookmarksDrawn = 0;
            if (_invalidateBookmarksPosition)
            {
                var firstTime = FirstTime;
                var lastTime = LastTime;
                foreach (var visual in _bookmarks)
                {
                    visual.UpdateOffset(renderSize, firstTime, lastTime);
                }
                _invalidateBookmarksPosition = false;
            }
            foreach (var visual in _bookmarks)
            {
                if (visual.Draw(dc, renderSize))
                {
                    ++bookmarksDrawn;
                }
            }
        }

        /// <summary>
        /// Shades the full height between the two selection times, over the bars and bookmarks
        /// already drawn.
        /// </summary>
        private void DrawSelectionRegion(Size renderSize, DrawingContext dc)
        {
            if (!ShowSelectionRegion)
                return;
            var firstSelectionTime = FirstSelectionTime;
            var secondSelectionTime = SecondSelectionTime;

            if (!firstSelectionTime.HasValue || !secondSelectionTime.HasValue)
                return;
            // Swaps the ends so the band always runs from the earlier time to the later one and
            // the rectangle width is not negative.
            if (firstSelectionTime > secondSelectionTime)
            {
                var tmp = secondSelectionTime;
                secondSelectionTime = firstSelectionTime;
                firstSelectionTime = tmp;
            }

            // Maps the selection onto the visible span; no offsets means nothing is drawn.
            var offsets = new TimeInterval(firstSelectionTime.Value, secondSelectionTime.Value).GetOffsetFromInterval(new TimeInterval(FirstTime, LastTime), renderSize);
            if (!offsets.HasValue)
                return;

            var start = offsets.Value.X;
            var end = offsets.Value.Y;
            var rect = new Rect(new Point(start, 0), new Size(end - start, renderSize.Height));
            dc.DrawRectangle(SelectionRegionBrush, null, rect);
        }

        /// <summary>
        /// Draws Text in a padded box near the left edge, vertically centred. Example: text 50×16
        /// on a 40-pixel-high strip gives a box at (5, 12), inflated to (3, 10) sized 54×20, with
        /// the text drawn at (5, 12).
        /// </summary>
        private void DrawTitle(DrawingContext dc)
        {
            if (!IsTextVisible)
                return;

            var text = Text;
            if (string.IsNullOrEmpty(text))
                return;

            var direction = FlowDirection;
            // Uses the per-monitor pixels-per-dip value so the text is measured and rasterised for
            // the current display scale.
            var formattedText = new FormattedText(
                text,
                CultureInfo.CurrentCulture,
                FlowDirection,
                Typeface,
                FontSize,
                TextForegroundBrush,
                this.GetPixelsPerDip());

            var background = new Rect(new Size(formattedText.Width, formattedText.Height));
            background.Offset(5, (RenderSize.Height - background.Height) / 2);
            background.Inflate(2, 2);

            dc.DrawRectangle(TextBackgroundBrush, null, background);

            var offset = new Point(background.Left + 2, background.Top + 2);
            // For right-to-left flow the origin moves to the box's right inner edge: in the
            // example above, from x 5 to 55.
            if (direction == FlowDirection.RightToLeft)
            {
                offset.Offset(background.Width - 4, 0);
            }

            dc.DrawText(formattedText, offset);
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Releasing capture on hide stops a drag begun before hiding from keeping the mouse
            // captured by an invisible control.
            if (!((bool)e.NewValue) && Mouse.Captured == this)
            {
                Mouse.Capture(null);
            }
        }

        private static void OnTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TimelineItemsControl)d).OnTimeChanged();
        }

        /// <summary>
        /// Only flags the bookmark offsets; the repaint itself comes from AffectsRender on the time
        /// properties.
        /// </summary>
        private void OnTimeChanged()
        {
            _invalidateBookmarksPosition = true;
        }

        /// <summary>
        /// Moves the change subscription from the old collection to the new one, then treats the
        /// swap as a Reset so the control repaints. Both values must implement
        /// INotifyCollectionChanged or the casts throw.
        /// </summary>
        private static void OnItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = ((TimelineItemsControl)d);
            INotifyCollectionChanged newCollection = null;
            if (e.OldValue != null)
            {
                var oldCollection = (INotifyCollectionChanged)e.OldValue;
                oldCollection.CollectionChanged -= self.OnItemsCollectionChanged;
            }

            if (e.NewValue != null)
            {
                newCollection = (INotifyCollectionChanged)e.NewValue;
                newCollection.CollectionChanged += self.OnItemsCollectionChanged;
            }
            self.OnItemsCollectionChanged(newCollection, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            InvalidateVisual();
        }

        /// <summary>
        /// Same resubscription as for Items, but the forced Reset rebuilds the bookmark visuals
        /// from the new collection; a null new value passes a null sender, which only clears them.
        /// </summary>
        private static void OnBookmarksChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = ((TimelineItemsControl)d);
            INotifyCollectionChanged newCollection = null;
            if (e.OldValue != null)
            {
                var oldCollection = (INotifyCollectionChanged)e.OldValue;
                oldCollection.CollectionChanged -= self.OnBookmarksChanged;
            }

            if (e.NewValue != null)
            {
                newCollection = (INotifyCollectionChanged)e.NewValue;
                newCollection.CollectionChanged += self.OnBookmarksChanged;
            }
            self.OnBookmarksChanged(newCollection, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Throws ArgumentException for a type with no style entry; every type used by the brush
        /// callbacks is present in the defaults copied by the constructor.
        /// </summary>
        private void OnItemTypeVisualStyleBrushChanged(TimelineItemType type, SolidColorBrush brush)
        {
            var style = _itemTypeVisualStyles.TryGetOrNull(type);
            if (style == null)
                throw new ArgumentException();

            style.Brush = brush;
        }

        private static void OnVideoItemBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TimelineItemsControl)d).OnItemTypeVisualStyleBrushChanged(TimelineItemType.Video, (SolidColorBrush)e.NewValue);
        }

        private static void OnAudioItemBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TimelineItemsControl)d).OnItemTypeVisualStyleBrushChanged(TimelineItemType.Audio, (SolidColorBrush)e.NewValue);
        }

        private static void OnMotionItemBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TimelineItemsControl)d).OnItemTypeVisualStyleBrushChanged(TimelineItemType.Motion, (SolidColorBrush)e.NewValue);
        }

        private static void OnExternalDataItemBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TimelineItemsControl)d).OnItemTypeVisualStyleBrushChanged(TimelineItemType.ExternalData, (SolidColorBrush)e.NewValue);
        }

        private static void OnVcaItemBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TimelineItemsControl)d).OnItemTypeVisualStyleBrushChanged(TimelineItemType.Vca, (SolidColorBrush)e.NewValue);
        }

        private static void OnEventHighlightingBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TimelineItemsControl)d).OnItemTypeVisualStyleBrushChanged(TimelineItemType.EventHighlighting, (SolidColorBrush)e.NewValue);
        }

        /// <summary>
        /// Linear mapping from pixel x to time across ActualWidth. Example: 10:00 to 11:00 over 600
        /// pixels at x 150 gives 60 / 600 × 150 = 15 minutes, so 10:15.
        /// </summary>
        private DateTime GetTimeFromOffset(double offset)
        {
            var firstTime = FirstTime;
            var lastTime = LastTime;
            return firstTime + TimeSpan.FromMinutes(((lastTime - firstTime).TotalMinutes / ActualWidth) * offset);
        }

        /// <summary>
        /// Over a bookmark, fills the tooltip from that bookmark; elsewhere, in Anywhere mode with
        /// an ImageProvider and the left button up, shows a preview for the time under the pointer;
        /// otherwise closes it. Returns early while the control is not connected to a presentation
        /// source.
        /// </summary>
        private void UpdateTooltip(Point mouseOffset)
        {
            var source = PresentationSource.FromVisual(this);
            if (source == null || source.CompositionTarget == null)
                return;

            // PointToScreen returns device pixels; dividing by this matrix's scale factors turns
            // them into the device-independent units that absolute popup placement uses.
            var dpiMatrix = source.CompositionTarget.TransformToDevice;

            var visual = BookmarkHitTest(mouseOffset);
            if (visual != null)
            {
                // Refills only when the hovered bookmark changes, so moving within one glyph
                // leaves the tooltip fixed at that glyph's x.
                if (visual != _hoveredBookmarkVisual)
                {
                    var bookmark = visual.Bookmark;

                    // BookmarksOnlyNoPreview keeps the bookmark text but drops the image source.
                    _toolTip.ImageProvider = TooltipAppearanceMode == TimelineTooltipAppearanceMode.BookmarksOnlyNoPreview ? null : bookmark.ImageProvider;
                    _toolTip.ImageTitle = bookmark.SourceTitle;
                    // Clears any image left from a previous target so the new provider's image is
                    // not mixed with the old one.
                    _toolTip.ClearValue(TimelineToolTip.ImageProperty);

                    _toolTip.Background = new SolidColorBrush(bookmark.Color);
                    _toolTip.Time = bookmark.SinceTime;
                    _toolTip.Title = bookmark.Title;
                    _toolTip.Description = bookmark.Description;
                    _toolTip.IsHighlighted = true;
                    // Anchors horizontally at the glyph's left offset, not the pointer, and
                    // vertically at the control's top edge.
                    _toolTip.HorizontalOffset = PointToScreen(new Point(visual.Offset.X, 0)).X / dpiMatrix.M11;
                    _toolTip.VerticalOffsetAnchor = PointToScreen(new Point(0, 0)).Y / dpiMatrix.M22;
                    _hoveredBookmarkVisual = visual;
                }
            }
            else
            {
                _hoveredBookmarkVisual = null;
                // The left-button check keeps the preview tooltip from appearing while dragging.
                if (TooltipAppearanceMode == TimelineTooltipAppearanceMode.Anywhere && ImageProvider != null && Mouse.LeftButton != MouseButtonState.Pressed)
                {
                    _toolTip.ImageProvider = ImageProvider;
                    _toolTip.ImageTitle = Text;
                    // Drops the bookmark colour set earlier so the preview uses the tooltip's own
                    // background.
                    _toolTip.ClearValue(System.Windows.Controls.Control.BackgroundProperty);
                    _toolTip.Time = GetTimeFromOffset(mouseOffset.X);
                    _toolTip.Title = string.Empty;
                    _toolTip.Description = string.Empty;
                    _toolTip.IsHighlighted = false;
                    _toolTip.HorizontalOffset = PointToScreen(mouseOffset).X / dpiMatrix.M11;
                    _toolTip.VerticalOffsetAnchor = PointToScreen(new Point(0, 0)).Y / dpiMatrix.M22;
                }
                else
                {
                    CloseTooltip();
                    return;
                }
            }

            // Opens only if not already open, so a tooltip already showing is refreshed in place
            // on each move.
            if (!_toolTip.IsOpen)
                _toolTip.IsOpen = true;
        }

        /// <summary>
        /// Clearing the time and the hovered visual makes the next hover refill the tooltip from
        /// scratch.
        /// </summary>
        private void CloseTooltip()
        {
            _toolTip.IsOpen = false;
            _toolTip.ClearValue(TimelineToolTip.TimeProperty);
            _hoveredBookmarkVisual = null;
        }

        /// <summary>
        /// Computes the offset at once with the current size and span, so a bookmark added between
        /// repaints is positioned without waiting for the stale flag.
        /// </summary>
        private void AddBookmark(ITimelineBookmark bookmark)
        {
            var visual = _bookmarksCache.Get();
            visual.Bookmark = bookmark;
            visual.UpdateOffset(RenderSize, FirstTime, LastTime);
            _bookmarks.Add(visual);
            InvalidateVisual();
        }

        /// <summary>
        /// Drawing state for one bookmark: its frozen fill brush and its cached pixel offset, reset
        /// and reused through BookmarkVisualCache.
        /// </summary>
        private class BookmarkVisual
        {
            private ITimelineBookmark _bookmark;
            private Brush _bookmarkBrush;

            private static readonly Geometry BookmarkGeometry;
            private static readonly double Width;
            private static readonly Pen BookmarkPen;

            static BookmarkVisual()
            {
                // The glyph outline is parsed once and frozen so every visual can share it.
                BookmarkGeometry = Geometry.Parse("F1 M 14.000,16.000 L 8.000,11.000 L 2.000,16.000 L 2.000,1.000 L 14.000,1.000 L 14.000,16.000 Z");
                // Glyph width in pixels, used to centre the glyph on its time, to cull it and to
                // hit-test it.
                Width = 16;
                BookmarkPen = new Pen(new SolidColorBrush(Colors.White), 1);
                BookmarkGeometry.Freeze();
                BookmarkPen.Freeze();
            }

            public Vector Offset { get; private set; }

            /// <summary>
            /// Setting the same reference is a no-op; a new bookmark rebuilds the fill brush from
            /// its colour.
            /// </summary>
            public ITimelineBookmark Bookmark
            {
                get { return _bookmark; }
                set
                {
                    if (ReferenceEquals(_bookmark, value))
                        return;
                    _bookmark = value;
                    UpdateBrush();
                }
            }

            public DateTime Time
            {
                get { return Bookmark.SinceTime; }
            }

            public void UpdateOffset(Size renderSize, DateTime firstTime, DateTime lastTime)
            {
                Offset = GetOffset(renderSize, firstTime, lastTime);
            }

            /// <summary>
            /// Returns false without drawing when the glyph lies wholly outside the strip: left
            /// edge before −16 or after the right edge.
            /// </summary>
            public bool Draw(DrawingContext dc, Size renderSize)
            {
                if (Offset.X < (-Width) || Offset.X > renderSize.Width)
                    return false;

                // Snaps the glyph edges to device pixels; the guideline and transform pushes are
                // popped in reverse order.
                dc.PushGuidelineSet(
                    new GuidelineSet(
                        new[] { BookmarkGeometry.Bounds.Left - BookmarkPen.Thickness / 2, BookmarkGeometry.Bounds.Right - BookmarkPen.Thickness / 2 },
                        new[] { BookmarkGeometry.Bounds.Top - BookmarkPen.Thickness / 2 }));
                dc.PushTransform(new TranslateTransform(Offset.X, Offset.Y));
                dc.DrawGeometry(_bookmarkBrush, BookmarkPen, BookmarkGeometry);
                dc.Pop();
                dc.Pop();
                return true;
            }

            /// <summary>
            /// Tests x only, so a press anywhere in the strip's height within the glyph's 16-pixel
            /// column hits it.
            /// </summary>
            public bool HitTest(Point point)
            {
                return point.X >= Offset.X && point.X <= Offset.X + Width;
            }

            private Vector GetOffset(Size renderSize, DateTime firstTime, DateTime lastTime)
            {
                // Subtracts half the width so the glyph is centred on its time, and sits 2 pixels
                // below the top. Example: a time at x 100 gives offset (92, 2).
                return new Vector((Time.GetOffsetFromTime(firstTime, lastTime, renderSize) - (Width / 2)), 2);
            }

            private void UpdateBrush()
            {
                // A returned visual has its bookmark set to null; the old brush is kept until a
                // new bookmark is assigned.
                if (_bookmark == null)
                    return;

                var brush = new SolidColorBrush(_bookmark.Color);
                brush.Freeze();
                _bookmarkBrush = brush;
            }
        }

        /// <summary>
        /// Stack of spare visuals: Get pops one or creates a new one when empty, and Return
        /// detaches each visual from its bookmark before pushing it.
        /// </summary>
        private class BookmarkVisualCache
        {
            private readonly Stack<BookmarkVisual> _bookmarks = new Stack<BookmarkVisual>();

            public BookmarkVisual Get()
            {
                return _bookmarks.Count == 0 ? new BookmarkVisual() : _bookmarks.Pop();
            }

            public void Return(IEnumerable<BookmarkVisual> visuals)
            {
                foreach (var visual in visuals)
                {
                    visual.Bookmark = null;
                    _bookmarks.Push(visual);
                }
            }
        }

        private void ClearBookmarks()
        {
            // Must run before Clear, because Return enumerates this same list to push its visuals
            // back to the pool.
            _bookmarksCache.Return(_bookmarks);
            _bookmarks.Clear();
            InvalidateVisual();
        }

        /// <summary>
        /// Supports only Add of a single item and Reset; any other action, or an Add of several
        /// items, throws NotSupportedException. Reset rebuilds the full list from the sender, which
        /// is the collection itself.
        /// </summary>
        private void OnBookmarksChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var markers = (IEnumerable<ITimelineBookmark>)sender;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems.Count != 1)
                        throw new NotSupportedException();
                    AddBookmark((ITimelineBookmark)e.NewItems[0]);
                    break;

                case NotifyCollectionChangedAction.Reset:
                    ClearBookmarks();
                    if (markers != null)
                    {
                        foreach (var marker in markers)
                        {
                            AddBookmark(marker);
                        }
                    }
                    break;

                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Walks the list from last to first so that, where glyphs overlap, the one drawn on top is
        /// the one hit.
        /// </summary>
        private BookmarkVisual BookmarkHitTest(Point point)
        {
            return Enumerable.Reverse(_bookmarks).FirstOrDefault(x => x.HitTest(point));
        }

        /// <summary>
        /// Height, opacity and a frozen brush and pen for one item type; the pen is built from the
        /// same colour, so each bar gets a 1-pixel outline matching its fill.
        /// </summary>
        private class ItemTypeVisualStyle
        {
            public readonly double Height;
            public readonly double Opacity;
            private SolidColorBrush _brush;

            public SolidColorBrush Brush
            {
                get { return _brush; }
                // Null throws; a brush with the same colour as the current one is ignored;
                // otherwise only the colour is taken and a new frozen brush and pen are built.
                set { if (value == null) throw new InvalidOperationException(); if (_brush != null && _brush.Color == value.Color) return; SetBrush(value.Color); }
            }

            public Pen Pen { get; private set; }

            public ItemTypeVisualStyle(double height, Color color, double opacity = 1.0)
            {
                Height = height;
                SetBrush(color);
                Opacity = opacity;
            }

            /// <summary>
            /// Copies through the colour, giving the copy its own brush and pen rather than sharing
            /// the source's.
            /// </summary>
            public ItemTypeVisualStyle(ItemTypeVisualStyle style)
                : this(style.Height, style.Brush.Color, style.Opacity)
            {

            }

            /// <summary>
            /// Freezing both objects makes them read-only and cheaper to render, and the pair is
            /// replaced together so fill and outline stay the same colour.
            /// </summary>
            private void SetBrush(Color color)
            {
                var brush = new SolidColorBrush(color);
                brush.Freeze();
                var pen = new Pen(brush, 1);
                pen.Freeze();
                _brush = brush;
                Pen = pen;
            }
        }
    }
}
