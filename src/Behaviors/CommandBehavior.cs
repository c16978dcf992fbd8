using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace CSM.Controls.Behaviors {
	/// <summary>
	/// Behavior which enables invoke arbitrary command at some moment.
	/// </summary>
	/// <typeparam name="T">Type of attached behavior.</typeparam>
	public abstract class CommandBehavior<T> : Behavior<T> where T : DependencyObject {
		/// <summary>
		/// Defines command to invoke, bound to <see cref="Behavior.AssociatedObject"/>.
		/// </summary>
		public static readonly DependencyProperty CommandProperty =
			DependencyProperty.Register("Command", typeof(ICommand), typeof(CommandBehavior<T>),
				new FrameworkPropertyMetadata());

		/// <summary>
		/// Defines command parameter, bound to <see cref="Behavior.AssociatedObject"/>.
		/// </summary>
		public static readonly DependencyProperty CommandParameterProperty =
			DependencyProperty.Register("CommandParameter", typeof(object), typeof(CommandBehavior<T>),
				new FrameworkPropertyMetadata());

		/// <summary>
		/// Defines whether the command is allowed to execute.
		/// </summary>
		public static readonly DependencyProperty IsEnabledProperty =
			DependencyProperty.Register("IsEnabled", typeof(bool), typeof(CommandBehavior<T>),
				new FrameworkPropertyMetadata(true));

		public ICommand Command {
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		public object CommandParameter {
			get { return GetValue(CommandParameterProperty); }
			set { SetValue(CommandParameterProperty, value); }
		}

		public bool IsEnabled {
			get { return (bool)GetValue(IsEnabledProperty); }
			set { SetValue(IsEnabledProperty, value); }
		}

		/// <summary>
		/// Runs only when enabled, a command is set and CanExecute allows the parameter; OnExecuted
		/// is reached only after Execute returns.
		/// </summary>
		protected void Execute(object context) {
			if (!IsEnabled) {
				return;
			}

			ICommand command = Command;
			if (command == null) {
				return;
			}

			object parameter = CommandParameter;
			if (!command.CanExecute(parameter)) {
				return;
			}

			command.Execute(parameter);
			OnExecuted(context);
		}

		/// <summary>
		/// Hook that gets the context passed to Execute, after a successful execution only.
		/// </summary>
		protected virtual void OnExecuted(object context) {
		}
	}
}
