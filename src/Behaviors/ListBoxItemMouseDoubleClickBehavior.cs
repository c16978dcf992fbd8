/*
 * Double-clicking a ListBox item runs the inherited Command with that item's data context. The
 * preview double-click event on the ListBox is hooked on attach and unhooked on detach.
 */
using System.Windows.Input;

namespace CSM.Controls.Behaviors
{
	/// <summary>
	/// Provides an event 'MouseDoubleClick' for ListBoxItem control.
	/// </summary>
	public class ListBoxItemMouseDoubleClickBehavior : ListBoxItemBehavior<ListBoxItemMouseDoubleClickBehavior>
	{
		protected override void Subscribe()
		{
			AssociatedObject.PreviewMouseDoubleClick += OnPreviewMouseDoubleClick;
		}

		protected override void Unsubscribe()
		{
			AssociatedObject.PreviewMouseDoubleClick -= OnPreviewMouseDoubleClick;
		}

		private void OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			Execute(sender, e.OriginalSource);
		}
	}
}
