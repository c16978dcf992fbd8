/*
 * Forwards wheel turns over the associated element to Command as an object array holding the
 * normalized pointer position, the notch count and the event timestamp.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace CSM.Controls.Behaviors
{
    public class MouseWheelBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(MouseWheelBehavior),
                new FrameworkPropertyMetadata());

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.MouseWheel += OnMouseWheel;
        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                AssociatedObject.MouseWheel -= OnMouseWheel;
            }

            base.OnDetaching();
        }

        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var cmd = Command;
            // CanExecute is asked with a null parameter, not with the array that Execute receives.
            if (cmd == null || !cmd.CanExecute(null))
            {
                return;
            }

            var pos = e.MouseDevice.GetPosition(AssociatedObject);
            // The position is scaled to fractions of the element's size: a point at (50,20) in a
            // 200x100 element becomes (0.25,0.2). A zero width or height gives an infinite or NaN
            // coordinate.
            pos.X /= AssociatedObject.ActualWidth;
            pos.Y /= AssociatedObject.ActualHeight;

            // One standard wheel notch reports a Delta of 120, so a Delta of -240 becomes -2.0.
            cmd.Execute(new object[] { pos, e.Delta / 120.0, e.Timestamp });
        }
    }
}
