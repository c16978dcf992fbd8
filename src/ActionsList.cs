using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CSM.Common.Extensions;

namespace CSM.Controls
{
    /// <summary>
    /// A list of actions shown as buttons; a click on one executes Command with that item.
    /// </summary>
    public class ActionsList : ItemsControl
    {
        public ICommand Command { get; set; }

        public ActionsList()
        {
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnItemClick));
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is Button;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new Button { HorizontalContentAlignment = HorizontalAlignment.Left };
        }

        private void OnItemClick(object sender, RoutedEventArgs e)
        {
            // Only a click on an item's own container counts, not on a button inside an item.
            var container = e.OriginalSource as Button;
            var parameter = container == null ? DependencyProperty.UnsetValue : ItemContainerGenerator.ItemFromContainer(container);
            if (parameter == DependencyProperty.UnsetValue)
                return;

            Command.SafeExecute(parameter);
            e.Handled = true;
        }
    }
}
