/*
 * Toggles the containing window between maximized and normal on a double left click on the
 * associated element.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace CSM.Controls.Behaviors
{
    public class MaximizeRestoreWindowBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.MouseLeftButtonDown += OnMouseLeftButtonDown;
        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                AssociatedObject.MouseLeftButtonDown -= OnMouseLeftButtonDown;
            }

            base.OnDetaching();
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var window = Window.GetWindow(AssociatedObject);
            if (window == null)
            {
                return;
            }

            // The second press of a double click has a ClickCount of 2; single presses do nothing.
            if (e.ClickCount < 2)
            {
                return;
            }

            // Any state other than Normal, including Minimized, leads to Normal.
            window.WindowState = window.WindowState == WindowState.Normal ?
                WindowState.Maximized : WindowState.Normal;
        }
    }
}
