using System.Windows;

namespace CSM.Controls.Behaviors {
	/// <summary>
	/// Marks the routed event handled after a successful run, unless SetHandled is false.
	/// </summary>
	public abstract class CommandOnEventBehavior<T> : CommandBehavior<T> where T : DependencyObject {
		/// <summary>
		/// Defines whether the handling of event is ignored by others when <see cref="CommandBehavior{T}.Command"/>
		/// is executed.
		/// </summary>
		public static readonly DependencyProperty SetHandledProperty =
			DependencyProperty.Register("SetHandled", typeof(bool), typeof(CommandOnEventBehavior<T>),
				new FrameworkPropertyMetadata(true));

		/// <summary>
		/// Defines whether the preview variant of the routed event is used.
		/// </summary>
		public static readonly DependencyProperty IsPreviewProperty =
			DependencyProperty.Register("IsPreview", typeof(bool), typeof(CommandOnEventBehavior<T>),
				new FrameworkPropertyMetadata(false));

		public bool SetHandled {
			get { return (bool)GetValue(SetHandledProperty); }
			set { SetValue(SetHandledProperty, value); }
		}

		public bool IsPreview {
			get { return (bool)GetValue(IsPreviewProperty); }
			set { SetValue(IsPreviewProperty, value); }
		}

		protected override void OnExecuted(object context) {
			// Contexts that are not routed event arguments are ignored.
			var e = context as RoutedEventArgs;
			if (e == null) {
				return;
			}
			if (SetHandled) {
				e.Handled = true;
			}
		}
	}
}
