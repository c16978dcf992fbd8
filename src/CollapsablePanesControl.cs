/*
 * Items control that hosts each of its items in a CollapsablePanesControlItem container and takes
 * its look from a default style keyed to this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace CSM.Controls
{
    public class CollapsablePanesControl : ItemsControl
    {
        public static readonly DependencyProperty ForceExpandProperty = DependencyProperty.Register(
            "ForceExpand",
            typeof(bool),
            typeof(CollapsablePanesControl),
            new FrameworkPropertyMetadata(false));

        public bool ForceExpand
        {
            get { return (bool) GetValue(ForceExpandProperty); }
            set { SetValue(ForceExpandProperty, value); }
        }

        static CollapsablePanesControl()
        {
            // Points the default style lookup at this type instead of ItemsControl.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CollapsablePanesControl), new FrameworkPropertyMetadata(typeof(CollapsablePanesControl)));
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // CollapsablePanesControlPanel throws on any child that is not this container type.
            return new CollapsablePanesControlItem();
        }

        /// <summary>
        /// Any other element is wrapped in one too, so the panel never gets another child type.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is CollapsablePanesControlItem;
        }
    }
}
