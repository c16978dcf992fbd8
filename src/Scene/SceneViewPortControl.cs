/*
 * Shows one viewport of the scene as a templated WPF control and keeps its ViewPortSource in step
 * with the control's display properties. Each property change is written straight to the current
 * source, and a newly assigned source receives all of them at once. A bubbling RenderSourceChanged
 * event carries the source, or null while the control is hidden, whenever the control loads,
 * changes visibility or gets a new source. Left clicks are hit-tested against the source in
 * coordinates scaled by the control's size, and wheel turns ask the source for the nearest time;
 * both end in ActivateObjectCommand or GotoTimeCommand calls. Timestamp settings are kept as a
 * cloned object whose area is adjusted to the control's height.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using CSM.Controls.Scene;
using Size = System.Windows.Size;
using Point = System.Windows.Point;
using ViewPortRendering;
using System.Drawing;

namespace CSM.Controls.Scene
{
    public class SceneViewPortControl : Control
    {
        public static readonly RoutedEvent RenderSourceChangedEvent = EventManager.RegisterRoutedEvent(
            "RenderSourceChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SceneViewPortControl));

        public static readonly DependencyProperty RenderSourceProperty =
            DependencyProperty.Register("RenderSource", typeof(ViewPortSource), typeof(SceneViewPortControl),
            new FrameworkPropertyMetadata(null, OnRenderSourceChanged));

        public static readonly DependencyProperty ActivateObjectCommandProperty =
            DependencyProperty.Register("ActivateObjectCommand", typeof(ICommand), typeof(SceneViewPortControl), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty GotoTimeCommandProperty =
            DependencyProperty.Register("GotoTimeCommand", typeof(ICommand), typeof(SceneViewPortControl), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty ShowMillisecondsProperty =
            DependencyProperty.Register("ShowMilliseconds", typeof(bool), typeof(SceneViewPortControl), new FrameworkPropertyMetadata(false, OnShowMillisecondsChanged));

        public static readonly DependencyProperty ShowDecoderInformationProperty =
            DependencyProperty.Register("ShowDecoderInformation", typeof(bool), typeof(SceneViewPortControl), new FrameworkPropertyMetadata(false, OnShowDecoderInformationChanged));

        public static readonly DependencyProperty TimestampPositionProperty =
            DependencyProperty.Register("TimestampPosition", typeof(TimestampPosition), typeof(SceneViewPortControl), new FrameworkPropertyMetadata(TimestampPosition.TopLeft, OnTimestampPositionChanged));

        public static readonly DependencyProperty TimestampAppearanceProperty =
            DependencyProperty.Register("TimestampAppearance", typeof(ViewPortTimestampSettings), typeof(SceneViewPortControl), new FrameworkPropertyMetadata(null, OnTimestampAppearanceChanged));

        public static readonly DependencyProperty IsSnowflakeModeEnabledProperty =
            DependencyProperty.Register("IsSnowflakeModeEnabled", typeof(bool), typeof(SceneViewPortControl), new FrameworkPropertyMetadata(false, OnIsSnowflakeModeEnabledChanged));

        
        /// <summary>
        /// Holds the object returned by Clone() on TimestampAppearance, or null.
        /// FixTimestampPosition changes its Rect in place, and it is what gets assigned to the
        /// source's TimestampSettings.
        /// </summary>
        private ViewPortTimestampSettings _timestampAppearance;
       
        public event RoutedEventHandler RenderSourceChanged
        {
            add { AddHandler(RenderSourceChangedEvent, value); }
            remove { RemoveHandler(RenderSourceChangedEvent, value); }
        }

        public ViewPortSource RenderSource
        {
            get { return (ViewPortSource)GetValue(RenderSourceProperty); }
            set { SetValue(RenderSourceProperty, value); }
        }

        public ICommand ActivateObjectCommand
        {
            get { return (ICommand)GetValue(ActivateObjectCommandProperty); }
            set { SetValue(ActivateObjectCommandProperty, value); }
        }

        public ICommand GotoTimeCommand
        {
            get { return (ICommand)GetValue(GotoTimeCommandProperty); }
            set { SetValue(GotoTimeCommandProperty, value); }
        }

        public bool ShowMilliseconds
        {
            get { return (bool)GetValue(ShowMillisecondsProperty); }
            set { SetValue(ShowMillisecondsProperty, value); }
        }

        public bool ShowDecoderInformation
        {
            get { return (bool)GetValue(ShowDecoderInformationProperty); }
            set { SetValue(ShowDecoderInformationProperty, value); }
        }

        public TimestampPosition TimestampPosition
        {
            get { return (TimestampPosition)GetValue(TimestampPositionProperty); }
            set { SetValue(TimestampPositionProperty, value); }
        }

        public ViewPortTimestampSettings TimestampAppearance
        {
            get { return (ViewPortTimestampSettings)GetValue(TimestampAppearanceProperty); }
            set { SetValue(TimestampAppearanceProperty, value); }
        }

        public bool IsSnowflakeModeEnabled
        {
            get { return (bool)GetValue(IsSnowflakeModeEnabledProperty); }
            set { SetValue(IsSnowflakeModeEnabledProperty, value); }
        }

        /// <summary>
        /// Points the default style key at this type so the control's template comes from its theme
        /// style.
        /// </summary>
        static SceneViewPortControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SceneViewPortControl), new FrameworkPropertyMetadata(typeof(SceneViewPortControl)));
        }

        public SceneViewPortControl()
        {
            Loaded += OnLoaded;
            IsVisibleChanged += OnIsVisibleChanged;
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            InternalOnMouseDown(e);

            base.OnMouseDown(e);
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            InternalOnMouseWheel(e);

            base.OnMouseWheel(e);
        }

        /// <summary>
        /// The timestamp area depends on the rendered height, so it is recomputed on every resize.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            UpdateTimestampSettings();
        }

        /// <summary>
        /// Announcing the source on load and on each visibility change lets listeners pick it up,
        /// or drop it when they receive the null sent while hidden.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            RaiseRenderSourceChanged();
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            RaiseRenderSourceChanged();
        }

        private static void OnRenderSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (SceneViewPortControl)d;
            instance.OnRenderSourceChanged(e);
        }

        /// <summary>
        /// Only the new source is configured here; a previous source keeps the values it was given.
        /// Pushing every current display property here matters because the change handlers below
        /// reach only the source assigned at that time.
        /// </summary>
        private void OnRenderSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            var source = (ViewPortSource)e.NewValue;
            if (source != null)
            {
                source.TimeMilliseconds = ShowMilliseconds;
                source.ShowDecoderInformation = ShowDecoderInformation;
                UpdateTimestampSettings(source);
                source.WinterMood = IsSnowflakeModeEnabled;
            }

            RaiseRenderSourceChanged();
        }

        /// <summary>
        /// Sends null instead of RenderSource while the control is not visible.
        /// </summary>
        private void RaiseRenderSourceChanged()
        {
            RaiseEvent(new RenderSourceChangedRoutedEventArgs(RenderSourceChangedEvent,
                this, IsVisible ? RenderSource : null));
        }

        /// <summary>
        /// A negative id from GetVisualObject means no object at that point. The id is boxed once
        /// so CanExecute and Execute receive the same parameter. Returns true only if the command
        /// ran.
        /// </summary>
        private bool TryActivateObject(ViewPortSource renderSource, Point position)
        {
            var command = ActivateObjectCommand;
            if (command == null)
            {
                return false;
            }

            var id = renderSource.GetVisualObject(position.X, position.Y);
            if (id < 0)
            {
                return false;
            }

            object parameter = id;
            if (!command.CanExecute(parameter))
            {
                return false;
            }

            command.Execute(parameter);
            return true;
        }

        /// <summary>
        /// A DateTime.MinValue result from the source means no time at that point, and nothing is
        /// executed.
        /// </summary>
        private bool TryGotoTime(ViewPortSource renderSource, Point position)
        {
            var command = GotoTimeCommand;
            if (command == null)
            {
                return false;
            }

            var posTime = renderSource.GetPosTimeByPosition(position.X, position.Y);
            if (posTime == DateTime.MinValue)
            {
                return false;
            }

            object parameter = posTime;
            if (!command.CanExecute(parameter))
            {
                return false;
            }

            command.Execute(parameter);
            return true;
        }

        /// <summary>
        /// Object activation takes priority; time navigation is tried only when no object command
        /// ran.
        /// </summary>
        private bool ProcessLeftMouseButtonDown(ViewPortSource renderSource, Point position)
        {
            if (TryActivateObject(renderSource, position))
            {
                return true;
            }

            if (TryGotoTime(renderSource, position))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Acts only on single clicks with the left button down and a source present. The event is
        /// marked handled only when a command executed, so other clicks keep routing.
        /// </summary>
        private void InternalOnMouseDown(MouseButtonEventArgs e)
        {
            if (e.ClickCount != 1)
            {
                return;
            }

            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            var renderSource = RenderSource;
            if (renderSource == null)
            {
                return;
            }

            var position = e.GetPosition(this);
            // Scales the point by the control's size, so a click at (160, 90) in a 320 by 180
            // control becomes (0.5, 0.5).
            position = new Point(position.X / ActualWidth, position.Y / ActualHeight);

            if (ProcessLeftMouseButtonDown(renderSource, position))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// A negative Delta, from the wheel turned toward the user, passes true to
        /// GetPosTimeNearest, and the result goes through GotoTimeCommand as a click does. This
        /// event is never marked handled.
        /// </summary>
        private void InternalOnMouseWheel(MouseWheelEventArgs e)
        {
            var renderSource = RenderSource;
            if (renderSource == null)
            {
                return;
            }

            var command = GotoTimeCommand;
            if (command == null)
            {
                return;
            }

            var posTime = renderSource.GetPosTimeNearest(e.Delta < 0);
            if (posTime == DateTime.MinValue)
            {
                return;
            }

            object parameter = posTime;
            if (!command.CanExecute(parameter))
            {
                return;
            }

            command.Execute(parameter);
        }

        /// <summary>
        /// Writes the new value to the current source. With no source, the value is applied later
        /// when OnRenderSourceChanged configures the next one.
        /// </summary>
        private void OnShowMillisecondsChanged(DependencyPropertyChangedEventArgs e)
        {
            var renderSource = RenderSource;
            if (renderSource == null)
            {
                return;
            }

            renderSource.TimeMilliseconds = (bool)e.NewValue;
        }

        private static void OnShowMillisecondsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (SceneViewPortControl)d;
            instance.OnShowMillisecondsChanged(e);
        }

        private void OnShowDecoderInformationChanged(DependencyPropertyChangedEventArgs e)
        {
            var renderSource = RenderSource;
            if (renderSource == null)
            {
                return;
            }

            renderSource.ShowDecoderInformation = (bool)e.NewValue;
        }

        private static void OnShowDecoderInformationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (SceneViewPortControl)d;
            instance.OnShowDecoderInformationChanged(e);
        }

        /// <summary>
        /// For TopLeft, and any other position not listed, the timestamp area becomes the full
        /// width with a band of 26 units cut from the top and bottom, expressed as a fraction of
        /// the height. The listed positions keep their own Rect.
        /// </summary>
        private void FixTimestampPosition()
        {
            if (_timestampAppearance == null)
            {
                return;
            }

            switch (TimestampPosition)
            {
                case TimestampPosition.Custom:
                case TimestampPosition.TopCenter:
                case TimestampPosition.TopRight:
                case TimestampPosition.BottomCenter:
                    break;

                default:
                    {
                        var size = RenderSize;
                        if (size.Height <= 0)
                        {
                            break;
                        }

                        // Example: a height of 260 gives 0.1, so the Rect is (0, 0.1, 1, 0.8).
                        // Heights of zero or less are skipped above, before this division.
                        var absentHeight = (float)(26 / size.Height);
                        ((ViewPortOsdSettings)_timestampAppearance).Rect = new RectangleF(0f, absentHeight, 1f, 1 - 2f * absentHeight);
                        break;
                    }
            }
        }

        /// <summary>
        /// Throws for a null source; the parameterless overload below skips instead.
        /// </summary>
        private void UpdateTimestampSettings(ViewPortSource renderSource)
        {
            if (renderSource == null)
            {
                throw new ArgumentNullException("renderSource");
            }

            FixTimestampPosition();

            // A null _timestampAppearance is assigned as null too.
            renderSource.TimestampSettings = _timestampAppearance;
        }

        private void UpdateTimestampSettings()
        {
            var renderSource = RenderSource;
            if (renderSource == null)
            {
                return;
            }

            UpdateTimestampSettings(renderSource);
        }

        /// <summary>
        /// Position and appearance both feed FixTimestampPosition, so either change reapplies the
        /// settings to the source.
        /// </summary>
        private static void OnTimestampPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (SceneViewPortControl)d;
            instance.UpdateTimestampSettings();
        }

        /// <summary>
        /// Stores the result of Clone(), not the bound value itself, because FixTimestampPosition
        /// modifies the stored object; a null appearance stores null.
        /// </summary>
        private void OnTimestampAppearanceChanged(DependencyPropertyChangedEventArgs e)
        {
            _timestampAppearance = ((ViewPortTimestampSettings)e.NewValue)?.Clone();
            UpdateTimestampSettings();
        }

        private static void OnTimestampAppearanceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (SceneViewPortControl)d;
            instance.OnTimestampAppearanceChanged(e);
        }

        /// <summary>
        /// Re-reads IsSnowflakeModeEnabled instead of using the event's new value; inside the
        /// change callback the two agree.
        /// </summary>
        private void OnIsSnowflakeModeEnabledChanged()
        {
            var viewPortSource = RenderSource;
            if (viewPortSource != null)
            {
                viewPortSource.WinterMood = IsSnowflakeModeEnabled;
            }
        }

        private static void OnIsSnowflakeModeEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (SceneViewPortControl)d;
            instance.OnIsSnowflakeModeEnabledChanged();
        }
    }
}
