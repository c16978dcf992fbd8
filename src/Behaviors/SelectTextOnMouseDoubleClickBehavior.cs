/*
 * Makes a double click in a TextBox select text up to the end of its content, and stops the double
 * click from going further.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace CSM.Controls.Behaviors
{
    public class SelectTextOnMouseDoubleClickBehavior : Behavior<TextBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.PreviewMouseDoubleClick += OnPreviewMouseDoubleClick;
        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                AssociatedObject.PreviewMouseDoubleClick -= OnPreviewMouseDoubleClick;
            }

            base.OnDetaching();
        }

        private void OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.Handled)
            {
                return;
            }

            if (sender is TextBox textBox)
            {
                // SelectionLength is set to the whole text length, counted from the current
                // SelectionStart.
                textBox.SelectionLength = textBox.Text.Length;
            }

            // Handled is set even when the sender is not a TextBox.
            e.Handled = true;
        }
    }
}
