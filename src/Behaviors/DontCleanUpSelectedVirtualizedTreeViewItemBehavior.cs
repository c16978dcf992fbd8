/*
 * Stops a virtualizing panel from cleaning up a TreeViewItem container while that item is
 * selected. It does this by cancelling the panel's clean-up event for the item, so the selection
 * survives scrolling.
 */
using System.Windows.Controls;

using CSM.Common;

namespace CSM.Controls.Behaviors
{
	/// <summary>
	/// Don't destroy selected virtualized TreeViewItem. This way we don't lost selection.
	/// </summary>
	public class DontCleanUpSelectedVirtualizedTreeViewItemBehavior : AttachableBehavior<TreeViewItem, DontCleanUpSelectedVirtualizedTreeViewItemBehavior>
	{
		protected override void OnAttached()
		{
			base.OnAttached();
			VirtualizingStackPanel.AddCleanUpVirtualizedItemHandler(AssociatedObject, OnCleanUpVirtualizedItem);
		}

		protected override void OnDetaching()
		{
			VirtualizingStackPanel.RemoveCleanUpVirtualizedItemHandler(AssociatedObject, OnCleanUpVirtualizedItem);
			base.OnDetaching();
		}

		private void OnCleanUpVirtualizedItem(object sender, CleanUpVirtualizedItemEventArgs e)
		{
			var treeViewItem = e.UIElement as TreeViewItem;
			if (treeViewItem == null)
				return;

			// Unselected items go through normal virtualization; only selection blocks clean-up.
			if (treeViewItem.IsSelected)
				e.Cancel = true;
		}
	}
}
