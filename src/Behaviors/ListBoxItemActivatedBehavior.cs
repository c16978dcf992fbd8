/*
 * When a ListBox item is double-clicked, runs the inherited Command with the data context of the
 * item under the pointer. It does this by hooking the preview double-click event of the ListBox.
 */
using System.Windows.Input;

namespace CSM.Controls.Behaviors
{
	/// <summary>
	/// Provides an event 'Activated' for ListBoxItem control.
	/// </summary>
	public class ListBoxItemActivatedBehavior : ListBoxItemBehavior<ListBoxItemActivatedBehavior>
	{
		protected override void Subscribe()
		{
			AssociatedObject.PreviewMouseDoubleClick += OnPreviewMouseDown;
		}

		protected override void Unsubscribe()
		{
			AssociatedObject.PreviewMouseDoubleClick -= OnPreviewMouseDown;
		}

		private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			Execute(sender, e.OriginalSource);
		}
	}
}
