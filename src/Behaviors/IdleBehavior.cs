/*
 * Tracks whether the user has stopped using the mouse over a target element and publishes the
 * result as a read-only IsIdle value stored on the element the behavior is attached to. Mouse
 * moves and presses on Target clear the flag and restart a timer. The flag is set again when the
 * timer ticks, or when the mouse leaves, unless mouse capture or hover settings hold it off.
 * Target must be set before attaching, because OnAttached subscribes to its events.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace CSM.Controls.Behaviors
{
    public class IdleBehavior : Behavior<UIElement>
    {
        /// <summary>
        /// Last pointer position relative to Target, so a MouseMove that reports no change does not
        /// count as activity.
        /// </summary>
        private Point _mousePoint;

        private DispatcherTimer _idleTimer;

        public static readonly DependencyProperty TargetProperty =
            DependencyProperty.Register(
                "Target", 
                typeof(UIElement), 
                typeof(IdleBehavior),
                new FrameworkPropertyMetadata());

        public static readonly DependencyProperty IgnoreMouseCaptureProperty =
            DependencyProperty.Register(
                "IgnoreMouseCapture",
                typeof(bool),
                typeof(IdleBehavior),
                new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IdleWhenMouseExitProperty =
            DependencyProperty.Register(
                "IdleWhenMouseExit",
                typeof(bool),
                typeof(IdleBehavior),
                new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty IdleWhenMouseOverProperty =
            DependencyProperty.Register(
                "IdleWhenMouseOver",
                typeof(bool),
                typeof(IdleBehavior),
                new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Milliseconds, so the default of 2000 gives a two-second idle delay; it is read only
        /// once, in OnAttached.
        /// </summary>
        public static readonly DependencyProperty TimeoutProperty =
            DependencyProperty.Register(
                "Timeout",
                typeof(int),
                typeof(IdleBehavior),
                new FrameworkPropertyMetadata(2000));

        /// <summary>
        /// Only code holding this key can write IsIdle, which starts out true by default.
        /// </summary>
        public static readonly DependencyPropertyKey IsIdlePropertyKey =
            DependencyProperty.RegisterReadOnly(
                "IsIdle", 
                typeof(bool),
                typeof(IdleBehavior),
                new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Kept private, so outside code reads the value through GetIsIdle.
        /// </summary>
        private static readonly DependencyProperty IsIdleProperty = IsIdlePropertyKey.DependencyProperty;

        public UIElement Target
        {
            get { return (UIElement)GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }

        public bool IgnoreMouseCapture
        {
            get { return (bool)GetValue(IgnoreMouseCaptureProperty); }
            set { SetValue(IgnoreMouseCaptureProperty, value); }
        }
        
        public bool IdleWhenMouseExit
        {
            get { return (bool)GetValue(IdleWhenMouseExitProperty); }
            set { SetValue(IdleWhenMouseExitProperty, value); }
        }

        public bool IdleWhenMouseOver
        {
            get { return (bool)GetValue(IdleWhenMouseOverProperty); }
            set { SetValue(IdleWhenMouseOverProperty, value); }
        }

        public int Timeout
        {
            get { return (int)GetValue(TimeoutProperty); }
            set { SetValue(TimeoutProperty, value); }
        }

        /// <summary>
        /// The value lives on the element passed in, which is AssociatedObject when called through
        /// the IsIdle property.
        /// </summary>
        public static bool GetIsIdle(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsIdleProperty);
        }

        public static void SetIsIdle(DependencyObject obj, bool value)
        {
            obj.SetValue(IsIdlePropertyKey, value);
        }

        public bool IsIdle
        {
            get { return GetIsIdle(AssociatedObject); }
            private set { SetIsIdle(AssociatedObject, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // Changing Timeout after attaching does not change this interval.
            _idleTimer = new DispatcherTimer
            {
                Interval = new TimeSpan(0, 0, 0, 0, Timeout)
            };
            _idleTimer.Tick += new EventHandler(IdleTimer_Tick);

            this.Target.MouseMove += new MouseEventHandler(Target_MouseMove);
            this.Target.PreviewMouseDown += new MouseButtonEventHandler(Target_PreviewMouseDown);
            this.Target.MouseLeave += new MouseEventHandler(Target_MouseLeave);

            // Starts idle unless the pointer is already over Target.
            IsIdle = !Target.IsMouseOver;
        }

        private void Target_MouseLeave(object sender, MouseEventArgs e)
        {
            // With IdleWhenMouseExit off, leaving leaves the timer to decide.
            if (!IdleWhenMouseExit)
            {
                return;
            }

            // While a capture is held within the associated object, leaving does not count as
            // going idle unless IgnoreMouseCapture is set.
            if (!IgnoreMouseCapture && this.AssociatedObject.IsMouseCaptureWithin)
            {
                return;
            }

            // Stops the timer so a pending tick cannot fire after the mouse has left.
            _idleTimer.Stop();

            if (!IsIdle)
            {
                IsIdle = true;
            }
        }

        protected override void OnDetaching()
        {
            _idleTimer.Stop();

            // Removing a new delegate works because delegate equality compares the target object
            // and the method.
            this.Target.MouseLeave -= new MouseEventHandler(Target_MouseLeave);
            this.Target.PreviewMouseDown -= new MouseButtonEventHandler(Target_PreviewMouseDown);
            this.Target.MouseMove -= new MouseEventHandler(Target_MouseMove);

            base.OnDetaching();
        }

        private void IdleTimer_Tick(object sender, EventArgs e)
        {
            // Returning here leaves the timer running, so the capture check repeats on every tick
            // until the capture ends.
            if (!IgnoreMouseCapture && this.AssociatedObject.IsMouseCaptureWithin)
            {
                return;
            }

            // With IdleWhenMouseOver off, hovering keeps the element active, and the timer keeps
            // re-checking on each tick.
            if (!IdleWhenMouseOver && this.AssociatedObject.IsMouseOver)
            {
                return;
            }

            // The timer is stopped once idle is reached, so it stays stopped until the next move
            // or press.
            _idleTimer.Stop();

            if (!IsIdle)
            {
                IsIdle = true;
            }
        }

        private void Target_MouseMove(object sender, MouseEventArgs e)
        {
            Point ptNew = e.GetPosition(Target);
            // A repeated position returns before the restart, so the countdown keeps running.
            if (_mousePoint == ptNew)
            {
                return;
            }

            _mousePoint = ptNew;

            if (IsIdle)
            {
                IsIdle = false;
            }

            // Stop followed by Start makes the countdown begin again from the full interval.
            _idleTimer.Stop();
            _idleTimer.Start();
        }

        private void Target_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A press always counts as activity, even at an unchanged position, and stores that
            // position so a following MouseMove at the same spot is ignored.
            Point ptNew = e.GetPosition(Target);

            if (IsIdle)
            {
                IsIdle = false;
            }

            _mousePoint = ptNew;
            _idleTimer.Stop();
            _idleTimer.Start();
        }
    }
}
