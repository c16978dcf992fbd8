/*
 * Makes GetHiddenVisibility return Hidden, which in WPF keeps the element's layout space.
 */
using System.Windows;

namespace CSM.Controls.Converters
{
    public class VisibilityHiddenConverter : VisibilityConverter
    {
        protected override Visibility GetHiddenVisibility()
        {
            return Visibility.Hidden;
        }
    }
}
