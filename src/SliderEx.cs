/*
 * Slider that runs bound commands when its thumb starts, moves and finishes a drag, and that lets
 * a left press anywhere in the slider turn into a thumb drag. A tunnelling press sets IsMouseIn.
 * While it stays set, a mouse move not raised by the thumb is re-raised on the thumb as a
 * left-button-down, and a button-up as a mouse move. IsMouseIn clears on a move with the left
 * button up or when the thumb loses capture. The thumb is looked up in PART_Track each time a
 * template is applied.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CSM.Common.Extensions;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using MouseEventHandler = System.Windows.Input.MouseEventHandler;
using Slider = System.Windows.Controls.Slider;
using Trace = Ralsavel.Diagnostics.Trace;

namespace CSM.Controls
{
    public class SliderEx : Slider
    {
        #region Public properties

        /// <summary>
        /// Set by a left press inside the slider until the press is seen to end; it gates the
        /// forwarding to the thumb.
        /// </summary>
        protected bool IsMouseIn { get; private set; }

        /// <summary>
        /// Null until a template is applied; replaced on each OnApplyTemplate.
        /// </summary>
        protected Thumb Thumb { get; private set; }

        public ICommand ThumbDragCompletedCommand
        {
            get { return (ICommand) GetValue(ThumbDragCompletedCommandProperty); }
            set { SetValue(ThumbDragCompletedCommandProperty, value); }
        }

        public ICommand ThumbDragStartedCommand
        {
            get { return (ICommand) GetValue(ThumbDragStartedCommandProperty); }
            set { SetValue(ThumbDragStartedCommandProperty, value); }
        }

        public ICommand ThumbDragDeltaCommand
        {
            get { return (ICommand) GetValue(ThumbDragDeltaCommandProperty); }
            set { SetValue(ThumbDragDeltaCommandProperty, value); }
        }

        public object ThumbDragCompletedCommandParameter
        {
            get { return GetValue(ThumbDragCompletedCommandParameterProperty); }
            set { SetValue(ThumbDragCompletedCommandParameterProperty, value); }
        }

        public object ThumbDragStartedCommandParameter
        {
            get { return GetValue(ThumbDragStartedCommandParameterProperty); }
            set { SetValue(ThumbDragStartedCommandParameterProperty, value); }
        }

        public object ThumbDragDeltaCommandParameter
        {
            get { return GetValue(ThumbDragDeltaCommandParameterProperty); }
            set { SetValue(ThumbDragDeltaCommandParameterProperty, value); }
        }

        public Visibility ThumbVisibility
        {
            get { return (Visibility) GetValue(ThumbVisibilityProperty); }
            set { SetValue(ThumbVisibilityProperty, value); }
        }
        #endregion

        #region Protected methods

        protected override void OnThumbDragStarted(DragStartedEventArgs e)
        {
            base.OnThumbDragStarted(e);
            // The started and delta commands run after the base handler, and the completed command
            // runs before it.
            ThumbDragStartedCommand.SafeExecute(ThumbDragStartedCommandParameter);
        }

        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            ThumbDragCompletedCommand.SafeExecute(ThumbDragCompletedCommandParameter);
            base.OnThumbDragCompleted(e);
        }

        protected override void OnThumbDragDelta(DragDeltaEventArgs e)
        {
            base.OnThumbDragDelta(e);
            ThumbDragDeltaCommand.SafeExecute(ThumbDragDeltaCommandParameter);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Detaching from the old thumb first keeps a re-applied template from leaving the
            // handler on a thumb no longer in use.
            if (Thumb != null)
                Thumb.LostMouseCapture -= OnThumbLostMouseCapture;

            var track = (Track) GetTemplateChild("PART_Track");
            // A template without PART_Track leaves track null, and the next line then throws.
            // A PART_Track that is not a Track fails the cast.
            Trace.Assert(track != null);
            Thumb = track.Thumb;

            Thumb.LostMouseCapture += OnThumbLostMouseCapture;
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            // Preview events tunnel down, so the slider sees the press before the thumb or track
            // can handle it.
            IsMouseIn = true;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // Forwards only while a press that began in the slider is active and a thumb exists;
            // events raised by the thumb itself are left to it.
            if (Thumb == null || !IsMouseIn)
                return;
            if (Equals(e.OriginalSource, Thumb))
                return;

            // A button-up is turned into a mouse move on the thumb, with the same device and
            // timestamp.
            var args = new MouseEventArgs(e.MouseDevice, e.Timestamp)
            {
                RoutedEvent = MouseMoveEvent
            };

            Thumb.RaiseEvent(args);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // With the left button up the press is over, also when the thumb never captured the
            // mouse and so never lost capture.
            if (e.LeftButton != MouseButtonState.Pressed)
                IsMouseIn = false;
            if (Thumb == null || !IsMouseIn)
                return;
            if (Equals(e.OriginalSource, Thumb))
                return;

            // A left-button-down raised on the Thumb lets it start dragging from where the mouse
            // now is, as if it had been pressed directly.
            var leftButtonEvent = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left)
            {
                RoutedEvent = MouseLeftButtonDownEvent
            };

            Thumb.RaiseEvent(leftButtonEvent);
        }

        #endregion

        #region Private handlers

        private void OnThumbLostMouseCapture(object sender, MouseEventArgs e)
        {
            // Losing capture ends the drag, so forwarding stops until the next press.
            IsMouseIn = false;
        }

        #endregion

        #region Public fields

        /// <summary>
        /// The command and parameter properties default to null; ThumbVisibility defaults to
        /// Visible.
        /// </summary>
        public static readonly DependencyProperty ThumbDragCompletedCommandProperty = DependencyProperty.Register("ThumbDragCompletedCommand", typeof(ICommand), typeof(SliderEx), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty ThumbDragStartedCommandProperty = DependencyProperty.Register("ThumbDragStartedCommand", typeof(ICommand), typeof(SliderEx), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty ThumbDragDeltaCommandProperty = DependencyProperty.Register("ThumbDragDeltaCommand", typeof(ICommand), typeof(SliderEx), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty ThumbDragCompletedCommandParameterProperty = DependencyProperty.Register("ThumbDragCompletedCommandParameter", typeof(object), typeof(SliderEx), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty ThumbDragStartedCommandParameterProperty = DependencyProperty.Register("ThumbDragStartedCommandParameter", typeof(object), typeof(SliderEx), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty ThumbDragDeltaCommandParameterProperty = DependencyProperty.Register("ThumbDragDeltaCommandParameter", typeof(object), typeof(SliderEx), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty ThumbVisibilityProperty = DependencyProperty.Register("ThumbVisibility", typeof(Visibility), typeof(SliderEx), new FrameworkPropertyMetadata(Visibility.Visible));
        #endregion
    }
}
