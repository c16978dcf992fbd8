using System.Windows;
using System.Windows.Controls;

namespace CSM.Controls.Behaviors {
	/// <summary>
	/// Helpful behavior which ensures that selected item inside <see cref="ListView"/>
	/// is always visible and majority of list view content is shown.
	/// </summary>
	public class BringSelectionIntoViewBehavior {
		/// <summary>
		/// Defines whether the attached object instance is a subject for this behavior.
		/// </summary>
		public static readonly DependencyProperty IsAttachedProperty =
			DependencyProperty.RegisterAttached("IsAttached", typeof(bool), typeof(BringSelectionIntoViewBehavior),
				new FrameworkPropertyMetadata(false, OnIsAttachedChanged));

		public static bool GetIsAttached(DependencyObject d) {
			return (bool)d.GetValue(IsAttachedProperty);
		}

		public static void SetIsAttached(DependencyObject d, bool value) {
			d.SetValue(IsAttachedProperty, value);
		}

		/// <summary>
		/// A cleared selection is skipped, since there is nothing to scroll to.
		/// </summary>
		private static void OnListViewSelectionChanged(object sender, SelectionChangedEventArgs e) {
			var listView = (ListView) sender;
			if (listView.SelectedItem == null) {
				return;
			}
			listView.ScrollIntoView(listView.SelectedItem);
		}

		/// <summary>
		/// Removes the old handler before adding the new one, so toggling the property never leaves
		/// a handler subscribed twice.
		/// </summary>
		private static void OnIsAttachedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var listView = (ListView)d;
			if ((bool)e.OldValue) {
				listView.SelectionChanged -= OnListViewSelectionChanged;
			}

			if ((bool)e.NewValue) {
				listView.SelectionChanged += OnListViewSelectionChanged;
			}
		}
	}
}
