/*
 * Makes GetHiddenVisibility return Collapsed, which in WPF frees the element's layout space.
 */
using System.Windows;

namespace CSM.Controls.Converters
{
    public class VisibilityCollapsedConverter : VisibilityConverter
    {
        protected override Visibility GetHiddenVisibility()
        {
            return Visibility.Collapsed;
        }
    }
}
