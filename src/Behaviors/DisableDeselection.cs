/*
 * Behavior on a Selector that undoes any change leaving nothing selected by putting back the first
 * item just removed; it can also be attached through the IsAttached attached property, whose
 * change is handed to AttachableBehaviorHelper.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using CSM.Common;

namespace CSM.Controls.Behaviors {
	/// <summary>
	/// Behavior that disables possibility of deselecting
	/// of some selector.
	/// </summary>
	public class DisableDeselection : Behavior<Selector> {
		public static bool GetIsAttached(DependencyObject obj) {
			return (bool)obj.GetValue(IsAttachedProperty);
		}

		public static void SetIsAttached(DependencyObject obj, bool value) {
			obj.SetValue(IsAttachedProperty, value);
		}

		public static DependencyProperty IsAttachedProperty =
			DependencyProperty.RegisterAttached("IsAttached", typeof(bool), typeof(DisableDeselection),
				new FrameworkPropertyMetadata(false,
					AttachableBehaviorHelper<Selector, DisableDeselection>.OnIsAttachedChanged));

		public bool IsAttached {
			get { return (bool)GetValue(IsAttachedProperty); }
			set { SetValue(IsAttachedProperty, value); }
		}

		protected override void OnAttached() {
			base.OnAttached();
			AssociatedObject.SelectionChanged += OnSelectionChanged;
		}

		protected override void OnDetaching() {
			AssociatedObject.SelectionChanged -= OnSelectionChanged;
			base.OnDetaching();
		}

		private void OnSelectionChanged(object sender, SelectionChangedEventArgs e) {
			var selector = (Selector)sender;
			if (selector.SelectedItem != null) {
				return;
			}

			// For example, deselecting A gives RemovedItems [A] and a null selection, so A is
			// selected again; that raises SelectionChanged once more, which returns early. With
			// nothing removed the selection stays null.
			selector.SelectedItem = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
		}
	}
}
