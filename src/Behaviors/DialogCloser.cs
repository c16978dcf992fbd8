/*
 * Lets a view model close its window by binding the attached DialogResult property. A modal window
 * receives the value as its own DialogResult; any other window is simply closed.
 */
using System.Windows;

using CSM.Common.Extensions;

namespace CSM.Controls.Behaviors
{
	/// <summary>
	/// Makes closing windows easier.
	/// </summary>
	public static class DialogCloser
	{
		public static readonly DependencyProperty DialogResultProperty =
			DependencyProperty.RegisterAttached("DialogResult",
			                                    typeof (bool?),
			                                    typeof (DialogCloser),
			                                    new PropertyMetadata(DialogResultChanged));

		public static void SetDialogResult(Window target, bool? value)
		{
			target.SetValue(DialogResultProperty, value);
		}

		private static void DialogResultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Null is ignored, so resetting the bound value to null never closes anything.
			if (e.NewValue == null)
				return;

			var window = d as Window;
			if (window == null)
				return;

			if (window.IsModal())
				window.DialogResult = (bool?) e.NewValue;
			else
				window.Close();
		}
	}
}
