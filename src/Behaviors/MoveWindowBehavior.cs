/*
 * Lets the user drag the containing window by pressing the left button on the associated element,
 * through Window.DragMove.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace CSM.Controls.Behaviors
{
    public class MoveWindowBehavior : Behavior<FrameworkElement>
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
            // DragMove throws when the left button is not down, so a press that is already
            // released is skipped.
            if (e.ButtonState != MouseButtonState.Pressed)
            {
                return;
            }

            var window = Window.GetWindow(AssociatedObject);
            // An element outside any window gets no window, and nothing happens.
            window?.DragMove();
        }
    }
}
