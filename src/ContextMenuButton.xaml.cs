/*
 * Button that, on a left press, runs its Command if it can execute and then opens PartContextMenu
 * to its right. A right press runs the Command before base handling. The nested ContextAction
 * models one menu entry with a command, nested SubItems, extra Data and tooltip text. MenuItems is
 * an IList dependency property that starts as an empty list for each button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CSM.Common;
using CSM.Common.Extensions;
// ReSharper disable UnusedAutoPropertyAccessor.Global

namespace CSM.Controls
{
    /// <summary>
    /// Interaction logic for ContextMenuButton.xaml
    /// </summary>
    public partial class ContextMenuButton
    {
        public class ContextAction : NotifyPropertyChanged
        {
            private string _name        = "";

            public string Title         { get; set; }
            /// <summary>
            /// The getter always prefixes the stored name: setting copy reads back as
            /// menuitem_copy, and assigning a value read from Name adds the prefix a second time.
            /// </summary>
            public string Name          { get { return String.Format("menuitem_{0}", _name); } set { _name = value; } }
            public ICommand ActionCommand { get; set; }
            public BindingCollection<ContextAction> SubItems   { get; set; }
            public object Data          { get; set; }
            public string ToolTipTitle  { get; set; }
            public string ToolTipDescription 
                                        { get; set; }
            public bool   IsHighlighted { get; set; }
            
            public ToolTipEx ToolTip
            {
                get
                {
                    // A new ToolTipEx is built on each read while ToolTipTitle is non-empty;
                    // otherwise the result is null.
                    if (!String.IsNullOrEmpty(ToolTipTitle))
                        return new ToolTipEx {Title = ToolTipTitle, Description = ToolTipDescription};
                    return null;
                }
            }

            public ContextAction()
            {
                // SubItems starts as an empty collection, so an entry with no children has zero
                // sub-items rather than null.
                SubItems = new BindingCollection<ContextAction>();
            }
        }

        public static readonly DependencyProperty MenuItemsProperty = DependencyProperty.Register("MenuItems", typeof(IList), typeof(ContextMenuButton), new FrameworkPropertyMetadata(new List<ContextAction>()));
        public static readonly DependencyProperty IconNameProperty  = DependencyProperty.Register("IconName", typeof(string), typeof(ContextMenuButton), new PropertyMetadata("ContextMenuIcon"));

        public IList MenuItems
        {
            get { return (IList) GetValue(MenuItemsProperty); }
            set { SetValue(MenuItemsProperty, value); }
        }

        public string IconName
        {
            get { return (string) GetValue(IconNameProperty); }
            set { SetValue(IconNameProperty, value); }
        }

        public ContextMenuButton()
        {
            InitializeComponent();
            // Each button gets its own list; the metadata default is one instance shared by all.
            SetCurrentValue(MenuItemsProperty, new List<ContextAction>());
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Clears any Handled flag the base set, so the press keeps routing to ancestors.
            e.Handled = false;

            // The command runs only when it is set and CanExecute allows it, and it runs before
            // the menu opens.
            if (Command != null && Command.CanExecute(CommandParameter))
                Command.Execute(CommandParameter);

            // Anchors the menu to this button and places it to the right before opening it.
            PartContextMenu.PlacementTarget = this;
            PartContextMenu.Placement = PlacementMode.Right;
            PartContextMenu.IsOpen = true;
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            if (Command != null && Command.CanExecute(CommandParameter))
                Command.Execute(CommandParameter);
            base.OnMouseRightButtonDown(e);
        }
    }
}
