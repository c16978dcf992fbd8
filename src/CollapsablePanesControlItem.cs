/*
 * Content control for a single pane that carries IsExpanded and StateChangedCommand as dependency
 * properties, so both can be bound. Its template comes from a default style keyed to this type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CSM.Controls
{
    public class CollapsablePanesControlItem : ContentControl
    {
        #region Const and Static

        /// <summary>
        /// Defaults to true, so a new visible pane counts as expanded in
        /// CollapsablePanesControlPanel and shares the leftover height.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register(
            "IsExpanded",
            typeof(bool),
            typeof(CollapsablePanesControlItem),
            new FrameworkPropertyMetadata(true));

        /// <summary>
        /// No default value is given, so the command is null until it is set.
        /// </summary>
        public static readonly DependencyProperty StateChangedCommandProperty = DependencyProperty.Register(
            "StateChangedCommand",
            typeof(ICommand),
            typeof(CollapsablePanesControlItem));

        #endregion

        #region Public fields

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        public ICommand StateChangedCommand
        {
            get { return (ICommand)GetValue(StateChangedCommandProperty); }
            set { SetValue(StateChangedCommandProperty, value); }
        }
        #endregion

        static CollapsablePanesControlItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CollapsablePanesControlItem), new FrameworkPropertyMetadata(typeof(CollapsablePanesControlItem)));
        }
    }
}
