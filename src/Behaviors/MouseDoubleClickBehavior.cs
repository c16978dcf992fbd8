/*
 * Runs the command of the CommandOnEventBehavior base when the associated element receives the
 * second press of a left double click. IsPreview selects either the tunneling or the bubbling
 * button-down event.
 */
using System.Windows;
using System.Windows.Input;

namespace CSM.Controls.Behaviors
{
    public class MouseDoubleClickBehavior : CommandOnEventBehavior<UIElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            // IsPreview is read again in OnDetaching. It must keep the same value while attached,
            // so that the handler is removed from the event it was added to.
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

            if (e.ClickCount < 2)
            {
                return;
            }

            Execute(e);
        }
    }
}
