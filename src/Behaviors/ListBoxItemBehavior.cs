/*
 * Base for ListBox behaviors that turn an item event into a command call. A derived class hooks
 * its event in Subscribe, called on attach, and removes it in Unsubscribe, called on detach; its
 * handler passes the event source to Execute.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace CSM.Controls.Behaviors
{
	/// <summary>
	/// Base class for behaviors for ListBox control.
	/// </summary>
	public abstract class ListBoxItemBehavior<T> : Behavior<ListBox>
	{
		#region Command

		public static readonly DependencyProperty CommandProperty =
			DependencyProperty.Register("Command",
			                            typeof (ICommand),
			                            typeof (ListBoxItemBehavior<T>),
			                            new FrameworkPropertyMetadata(null));

		public ICommand Command
		{
			get { return GetCommandProperty(this); }
			set { SetCommandProperty(this, value); }
		}

		public static ICommand GetCommandProperty(DependencyObject obj)
		{
			return (ICommand)obj.GetValue(CommandProperty);
		}

		public static void SetCommandProperty(DependencyObject obj, ICommand value)
		{
			obj.SetValue(CommandProperty, value);
		}

		#endregion

		#region protected methods

		protected abstract void Subscribe();

		protected abstract void Unsubscribe();

		protected void Execute(object sender, object originalSource)
		{
			// Walks up from the element that raised the event to its ListBoxItem container; a
			// click outside any item yields null, and nothing runs.
			var listBoxItem = ItemsControl.ContainerFromElement((ItemsControl) sender, (DependencyObject) originalSource) as ListBoxItem;
			if (listBoxItem == null)
				return;

			var command = Command;
			if (command == null)
				return;

			// The item's data context is the parameter for both CanExecute and Execute, and a
			// false CanExecute skips the call.
			object dataContext = listBoxItem.DataContext;
			if (!command.CanExecute(dataContext))
				return;

			command.Execute(dataContext);
		}

		#endregion

		#region Behavior<ListBox> overrides

		protected override void OnAttached()
		{
			base.OnAttached();

			Subscribe();
		}

		protected override void OnDetaching()
		{
			Unsubscribe();

			base.OnDetaching();
		}

		#endregion
	}
}
