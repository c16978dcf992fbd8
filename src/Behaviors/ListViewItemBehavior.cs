/*
 * Attached property for ListBoxItem, and so for ListViewItem, that scrolls an item into view when
 * it becomes selected. Setting it to true subscribes a static handler to the item's Selected
 * event, and setting it to false removes that handler. The handler calls BringIntoView on the item
 * that raised the event.
 */
using System.Windows;
using System.Windows.Controls;

namespace CSM.Controls.Behaviors
{
    public static class ListViewItemBehavior
    {
        public static readonly DependencyProperty IsBroughtIntoViewWhenSelectedProperty =
            DependencyProperty.RegisterAttached("IsBroughtIntoViewWhenSelected", typeof(bool), typeof(ListViewItemBehavior),
                new UIPropertyMetadata(false, OnIsBroughtIntoViewWhenSelectedChanged));

        public static bool GetIsBroughtIntoViewWhenSelected(ListBoxItem listBoxItem)
        {
            return (bool)listBoxItem.GetValue(IsBroughtIntoViewWhenSelectedProperty);
        }

        public static void SetIsBroughtIntoViewWhenSelected(ListBoxItem listBoxItem, bool value)
        {
            listBoxItem.SetValue(IsBroughtIntoViewWhenSelectedProperty, value);
        }

        /// <summary>
        /// Runs only when the value changes, so the handler is added once for true and removed on
        /// false. Elements other than ListBoxItem are ignored.
        /// </summary>
        private static void OnIsBroughtIntoViewWhenSelectedChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            if (!(depObj is ListBoxItem item))
            {
                return;
            }

            if (!(e.NewValue is bool b))
            {
                return;
            }

            if (b)
            {
                item.Selected += OnListBoxItemSelected;
            }
            else
            {
                item.Selected -= OnListBoxItemSelected;
            }
        }

        private static void OnListBoxItemSelected(object sender, RoutedEventArgs e)
        {
            // Only react to the Selected event raised by the ListBoxItem
            // whose IsSelected property was modified.  Ignore all ancestors
            // who are merely reporting that a descendant's Selected fired.
            if (!ReferenceEquals(sender, e.OriginalSource))
            {
                return;
            }

            var item = e.OriginalSource as ListBoxItem;
            // BringIntoView asks the enclosing scroll host to make the item's bounds visible.
            item?.BringIntoView();
        }
    }
}
