/*
 * Selects the TreeViewItem that contains the associated toggle button when the left button is
 * pressed on that button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using CSM.Common;

namespace CSM.Controls.Behaviors
{
    public class SelectTreeViewItemOnClickBehavior : AttachableBehavior<ToggleButton, SelectTreeViewItemOnClickBehavior>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;

            base.OnDetaching();
        }

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The handler only selects and leaves the event unhandled, so the toggle button still
            // receives the press and toggles as usual.
            var tvi = GetTreeViewItem((DependencyObject)sender);
            tvi.IsSelected = true;
        }

        private static TreeViewItem GetTreeViewItem(DependencyObject obj)
        {
            // Walks up the visual parents, starting from the element itself, and returns the first
            // TreeViewItem, which is the nearest enclosing one.
            while (true)
            {
                var tvi = obj as TreeViewItem;
                if (tvi != null)
                {
                    return tvi;
                }

                obj = VisualTreeHelper.GetParent(obj);
            }
        }
    }
}
