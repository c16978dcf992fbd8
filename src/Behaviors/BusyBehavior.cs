/*
 * Attached IsBusy flag that shows the wait cursor on a FrameworkElement while true; the change
 * callback is its only logic and casts the target, so the target must be a FrameworkElement.
 */
using System.Windows;
using System.Windows.Input;

namespace CSM.Controls.Behaviors {
	public class BusyBehavior {
		/// <summary>
		/// Actual instance of DP which defines whether element is busy or not.
		/// </summary>
		public static readonly DependencyProperty IsBusyProperty =
			DependencyProperty.RegisterAttached("IsBusy", typeof(bool), typeof(BusyBehavior),
				new UIPropertyMetadata(false, OnIsBusyChanged));

		public static bool GetIsBusy(DependencyObject d) {
			return (bool)d.GetValue(IsBusyProperty);
		}

		public static void SetIsBusy(DependencyObject d, bool value) {
			d.SetValue(IsBusyProperty, value);
		}

		private static void OnIsBusyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var isBusy = (bool)e.NewValue;
			var element = (FrameworkElement)d;
			// False sets the cursor to null, not back to whatever value the element had before it
			// was busy.
			element.Cursor = isBusy ? Cursors.Wait : null;
		}
	}
}
