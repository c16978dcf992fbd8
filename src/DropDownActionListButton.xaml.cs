/*
 * A drop-down button that shows an ActionsList in a templated popup. The list's Command is
 * replaced with an internal relay, so choosing an action forwards the parameter to this control's
 * Command and then always closes the popup. The relay is created once in the constructor and is
 * re-attached whenever a new template is applied.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using Microsoft.TeamFoundation.MVVM;
using CSM.Common;
using CSM.Common.Extensions;

namespace CSM.Controls
{
	[TemplatePart(Name = "PART_ToggleButton", Type = typeof(ToggleButton))]
	[TemplatePart(Name = "PART_ActionsList", Type = typeof(ActionsList))]
	[TemplatePart(Name = "PART_Popup", Type = typeof(ActionsList))]
    public partial class DropDownActionListButton : UserControl
	{
		public static readonly DependencyProperty ItemsSourceProperty =
			DependencyProperty.Register("ItemsSource", typeof(object), typeof(DropDownActionListButton), 
				new FrameworkPropertyMetadata(null));

		public object ItemsSource
		{
			get { return GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		/// <summary>
		/// Receives the parameter of the action picked in the list. It may be null, in which case
		/// picking an action only closes the popup.
		/// </summary>
		public static readonly DependencyProperty CommandProperty =
			DependencyProperty.Register("Command", typeof(ICommand), typeof(DropDownActionListButton), 
				new FrameworkPropertyMetadata(null));

		public ICommand Command
		{
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		public static readonly DependencyProperty AdditionalContentProperty =
			DependencyProperty.Register("AdditionalContent", typeof(object), typeof(DropDownActionListButton),
								new PropertyMetadata(null));

		public object AdditionalContent
		{
			get { return GetValue(AdditionalContentProperty); }
			set { SetValue(AdditionalContentProperty, value); }
		}

		/// <summary>
		/// Nullable to allow a three-state binding, with false as the default.
		/// </summary>
		public static readonly DependencyProperty IsCheckedProperty =
			DependencyProperty.Register("IsChecked", typeof (bool?), typeof (DropDownActionListButton),
				new PropertyMetadata(false));

		public bool? IsChecked
		{
			get { return (bool?) GetValue(IsCheckedProperty); }
			set { SetValue(IsCheckedProperty, value); }
		}

		/// <summary>
		/// Shared across template changes, so a re-applied template keeps the same command
		/// instance.
		/// </summary>
		private readonly RelayCommand _actionsListCommand;

		public DropDownActionListButton()
		{
			InitializeComponent();
			_actionsListCommand = new RelayCommand(OnActionsListCommand);
		}

		private ActionsList _actionsList;
		private Popup _popup;
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Clears the command on the list from a previous template so that the old list stops
			// invoking this control.
			if (_actionsList != null)
			{
				_actionsList.Command = null;
				_actionsList = null;
			}

			_actionsList = this.Template.GetByName<ActionsList>("PART_ActionsList", this);
			_actionsList.Command = _actionsListCommand;
			// The popup reference is kept so that OnActionsListCommand can close it.
			_popup = this.Template.GetByName<Popup>("PART_Popup", this);
		}

		private void OnActionsListCommand(object parameter)
		{
			// The finally block closes the popup even when Command.Execute throws, and the
			// exception still propagates to the caller.
			try
			{
				var command = Command;
				if (command != null)
					command.Execute(parameter);
			}
			finally
			{
				if (_popup != null)
					_popup.IsOpen = false;
			}
		}
	}
}
