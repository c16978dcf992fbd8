/*
 * Starts a WPF drag-and-drop from the associated element when the left button is pressed on it and
 * the pointer then moves past the system drag thresholds. The button-down handler records the
 * press in _click, and release or leave clears it. OnMouseMove starts a drag only while a press is
 * recorded and the button is still down. The dragged data is DragSource, or the element's
 * DataContext when that is null; with neither, no drag starts.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace CSM.Controls.Behaviors
{
    public class DragBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Read only once, in OnAttached. When it is false at that moment, no mouse handlers are
        /// attached at all, and setting it later has no effect on this instance.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.Register("IsEnabled", typeof(bool), typeof(DragBehavior), new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty DragSourceProperty =
            DependencyProperty.Register(nameof(DragSource), typeof(object), typeof(DragBehavior), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Press position taken relative to null, the same frame that OnMouseMove uses. Null means
        /// no press is pending, so moves cannot start a drag.
        /// </summary>
        private Point? _click;

        /// <summary>
        /// Set only when OnAttached subscribed the handlers, so OnDetaching does not unsubscribe
        /// when IsEnabled was false at attach.
        /// </summary>
        private bool _attached;

        public object DragSource
        {
            get => GetValue(DragSourceProperty);
            set => SetValue(DragSourceProperty, value);
        }

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        public static object GetDragSource(DependencyObject obj)
        {
            return obj.GetValue(DragSourceProperty);
        }

        public static void SetDragSource(DependencyObject obj, object value)
        {
            obj.SetValue(DragSourceProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            if (!GetIsEnabled(this))
            {
                return;
            }

            AssociatedObject.MouseLeftButtonDown += OnMouseLeftButtonDown;
            AssociatedObject.MouseLeftButtonUp += OnMouseLeftButtonUp;
            AssociatedObject.MouseLeave += OnMouseLeave;
            AssociatedObject.MouseMove += OnMouseMove;

            // We need background to be non null.
            // Otherwise hit testing is not passing to this element
            // and MouseLeftButtonDown event is not raising.
            if (AssociatedObject is Panel panel && panel.Background == null)
            {
                panel.Background = Brushes.Transparent;
            }

            _attached = true;
        }

        protected override void OnDetaching()
        {
            if (_attached && AssociatedObject != null)
            {
                AssociatedObject.MouseLeftButtonDown -= OnMouseLeftButtonDown;
                AssociatedObject.MouseLeftButtonUp -= OnMouseLeftButtonUp;
                AssociatedObject.MouseLeave -= OnMouseLeave;
                AssociatedObject.MouseMove -= OnMouseMove;
            }

            base.OnDetaching();
        }

        private void OnMouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            _click = Mouse.GetPosition(null);
        }

        private void OnMouseLeftButtonUp(object sender, MouseEventArgs e)
        {
            _click = null;
        }

        /// <summary>
        /// Leaving the element drops the pending press, so the pointer must pass the threshold
        /// while still over the element. Coming back with the button still held does not start a
        /// drag.
        /// </summary>
        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            _click = null;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            // Ensure drag has been initialized by mouse down.
            if (!_click.HasValue)
            {
                return;
            }

            // Ensure drag source is not null.
            // Default DragSource = DataContext.
            var dragSource = GetDragSource(this) ?? AssociatedObject.DataContext;
            if (dragSource == null)
            {
                return;
            }

            // Check if mouse has moved enough distance from
            // start position to start drag operation.
            var delta = _click.Value - e.GetPosition(null);
            // Either axis reaching its threshold starts the drag. With thresholds of 4, a press at
            // (100,100) and a move to (102,103) give a delta of (-2,-3), so the method returns. A
            // move to (106,100) gives an X of -6, whose absolute value 6 passes.
            if (System.Math.Abs(delta.X) < SystemParameters.MinimumHorizontalDragDistance &&
                System.Math.Abs(delta.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            // Blocks until the drag operation ends. The press is then spent, since its release
            // may have happened elsewhere.
            DragDrop.DoDragDrop(AssociatedObject, dragSource, DragDropEffects.All);
            _click = null;
        }
    }
}
