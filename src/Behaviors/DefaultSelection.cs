using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CSM.Controls.Behaviors {
	/// <summary>
	/// Provides default selection for UI selector controls.
	/// </summary>
	public class DefaultSelection {
		/// <summary>
		/// Defines instance of <see cref="object"/> (not necessarily an instance of <see cref="Selector"/>.
		/// </summary>
		public static readonly DependencyProperty ItemProperty =
			DependencyProperty.RegisterAttached("Item", typeof(object), typeof(DefaultSelection),
				new FrameworkPropertyMetadata(null, OnItemChanged));

		public static object GetItem(DependencyObject d) {
			return d.GetValue(ItemProperty);
		}

		public static void SetItem(DependencyObject d, object value) {
			d.SetValue(ItemProperty, value);
		}

		/// <summary>
		/// Non-selectors are ignored; the handler is added whenever a non-null item is set, so
		/// replacing one non-null item with another adds it again. An empty selection takes the
		/// item at once.
		/// </summary>
		private static void OnItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var selector = d as Selector;
			if (selector == null) {
				return;
			}

			if (e.NewValue == null) {
				if (e.OldValue != null) {
					selector.SelectionChanged -= OnAttachedObjectSelectionChanged;
				}
			} else {
				selector.SelectionChanged += OnAttachedObjectSelectionChanged;
				UpdateSelection(selector);
			}
		}

		/// <summary>
		/// Puts the default item back only when the selection is empty; SetCurrentValue keeps any
		/// binding on SelectedItem.
		/// </summary>
		private static void UpdateSelection(Selector selector) {
			if (selector.SelectedItem != null) {
				return;
			}

			var defaultItem = GetItem(selector);
			if (defaultItem == null) {
				return;
			}

			selector.SetCurrentValue(Selector.SelectedItemProperty, defaultItem);
		}

		private static void OnAttachedObjectSelectionChanged(object sender, SelectionChangedEventArgs e) {
			UpdateSelection((Selector)sender);
		}
	}
}
