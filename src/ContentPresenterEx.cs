/*
 * When RemoveChildrenMargin is true, each visual child added to this presenter has its Margin
 * reset to zero, so the content sits flush against the presenter's edges.
 */
using System.Windows;
using System.Windows.Controls;

namespace CSM.Controls
{
    public class ContentPresenterEx : ContentPresenter
    {
        public static readonly DependencyProperty RemoveChildrenMarginProperty =
            DependencyProperty.Register("RemoveChildrenMargin", typeof (bool), typeof (ContentPresenterEx),
                new FrameworkPropertyMetadata(false));

        public bool RemoveChildrenMargin
        {
            get { return (bool) GetValue(RemoveChildrenMarginProperty); }
            set { SetValue(RemoveChildrenMarginProperty, value); }
        }

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            // The flag is read only at the moment a child is added, so changing it later leaves
            // the margins of existing children as they are.
            if (!RemoveChildrenMargin)
            {
                return;
            }

            if (visualAdded is FrameworkElement element)
            {
                element.Margin = new Thickness();
            }
        }
    }
}
