using System.Windows;

namespace CSM.Controls.Behaviors
{
    /// <summary>
    /// A view model that takes data dropped on its view (see DropBehavior).
    /// </summary>
    public interface IDropTarget
    {
        /// <summary>
        /// The effects the drop would have; None refuses it, null leaves it to others.
        /// </summary>
        DragDropEffects? OnCanDrop(object sender, DragEventArgs e);

        void OnDrop(object sender, DragEventArgs e);
    }
}
