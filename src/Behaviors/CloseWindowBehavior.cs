/*
 * Attached to a button, this closes the window that holds the button when it is clicked. Before
 * closing, it copies the configured DialogResult flag onto the window's DialogViewModel data
 * context, if the window has one.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace CSM.Controls.Behaviors
{
	/// <summary>
	/// Closes the button's window on a click.
	/// </summary>
	public class CloseWindowBehavior : Behavior<Button>
	{
		public bool DialogResult { get; set; }

		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.Click += OnClick;
		}

		protected override void OnDetaching()
		{
			if (AssociatedObject != null)
				AssociatedObject.Click -= OnClick;
			base.OnDetaching();
		}

		private void OnClick(object sender, RoutedEventArgs e)
		{
			Window window = Window.GetWindow(AssociatedObject);
			if (window == null)
				return;

			// A data context of any other type is left alone, and the window still closes.
			var vm = window.DataContext as DialogViewModel;
			if (vm != null)
				vm.DialogResult = DialogResult;

			window.Close();
		}
	}
}
