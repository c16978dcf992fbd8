/*
 * Publishes the pointer position over the associated element as a read-only dependency property.
 * It is updated on every preview mouse move, so children that handle the move do not stop the
 * update.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace CSM.Controls.Behaviors
{
    public class MousePositionBehavior : Behavior<UIElement>
    {
        /// <summary>
        /// The key is private, so only this class can write the value; outside code binds to
        /// MousePositionProperty. Until the first move, the value is (0,0).
        /// </summary>
        private static readonly DependencyPropertyKey MousePositionPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(MousePosition), typeof(Point), typeof(MousePositionBehavior),
                new FrameworkPropertyMetadata(new Point(0.0, 0.0)));

        public static readonly DependencyProperty MousePositionProperty = MousePositionPropertyKey.DependencyProperty;

        public Point MousePosition
        {
            // The value is stored on the associated element, not on the behavior, so it is read
            // and written there.
            get => (Point)AssociatedObject.GetValue(MousePositionProperty);
            private set => AssociatedObject.SetValue(MousePositionPropertyKey, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.PreviewMouseMove += AssociatedObject_PreviewMouseMove;
        }

        private void AssociatedObject_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // The position is in the associated element's own coordinates.
            var position = e.GetPosition(AssociatedObject);

            MousePosition = position;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewMouseMove -= AssociatedObject_PreviewMouseMove;

            base.OnDetaching();
        }
    }
}
