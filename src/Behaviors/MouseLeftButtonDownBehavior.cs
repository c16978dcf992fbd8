/*
 * Runs the base behavior's command on a single left press of the associated element, through the
 * tunneling or bubbling event that IsPreview selects.
 */
using System.Windows;
using System.Windows.Input;

namespace CSM.Controls.Behaviors
{
    public class MouseLeftButtonDownBehavior : CommandOnEventBehavior<UIElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            if (!IsPreview)
            {
                AssociatedObject.MouseLeftButtonDown += OnMouseLeftButtonDown;
            }
            else
            {
                AssociatedObject.PreviewMouseLeftButtonDown += OnMouseLeftButtonDown;
            }
        }

        protected override void OnDetaching()
        {
            if (!IsPreview)
            {
                AssociatedObject.MouseLeftButtonDown -= OnMouseLeftButtonDown;
            }
            else
            {
                AssociatedObject.PreviewMouseLeftButtonDown -= OnMouseLeftButtonDown;
            }

            base.OnDetaching();
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.Handled)
            {
                return;
            }

            // Later presses of a multi-click arrive with a ClickCount above 1 and are skipped, so
            // a double click runs the command once, for its first press.
            if (e.ClickCount > 1)
            {
                return;
            }

            Execute(e);
        }
    }
}
