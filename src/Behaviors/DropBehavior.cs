/*
 * Turns the associated element into a drop target whose decisions are made by its DataContext,
 * when that implements IDropTarget. DragEnter and DragOver ask OnCanDrop for the effects to show.
 * Drop asks again before calling OnDrop, so a target can refuse the data it is actually dropped
 * with.
 */
using System.Windows;
using System.Windows.Interactivity;

namespace CSM.Controls.Behaviors
{
    public class DropBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            // Drag events reach the element only with AllowDrop set.
            AssociatedObject.AllowDrop = true;

            AssociatedObject.DragEnter += OnCheckDrag;
            AssociatedObject.DragOver += OnCheckDrag;
            AssociatedObject.Drop += OnDrop;
        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                AssociatedObject.DragEnter -= OnCheckDrag;
                AssociatedObject.DragOver -= OnCheckDrag;
                AssociatedObject.Drop -= OnDrop;
            }

            base.OnDetaching();
        }

        private void OnCheckDrag(object sender, DragEventArgs e)
        {
            var dropTarget = AssociatedObject.DataContext as IDropTarget;
            if (dropTarget == null)
            {
                return;
            }

            var dropEffects = dropTarget.OnCanDrop(sender, e);
            // A null answer leaves Effects and Handled untouched, so the event keeps routing and
            // an ancestor may decide.
            if (!dropEffects.HasValue)
            {
                return;
            }

            e.Effects = dropEffects.Value;
            e.Handled = true;
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            var dropTarget = AssociatedObject.DataContext as IDropTarget;
            if (dropTarget == null)
            {
                return;
            }

            var dropEffects = dropTarget.OnCanDrop(sender, e);
            if (!dropEffects.HasValue || dropEffects == DragDropEffects.None)
            {
                return;
            }

            dropTarget.OnDrop(sender, e);
            e.Handled = true;
        }
    }
}
