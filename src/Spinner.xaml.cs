/*
 * A lookless control with no members of its own. The static constructor makes it use the default
 * style keyed on Spinner rather than Control's.
 */
using System.Windows;
using System.Windows.Controls;

namespace CSM.Controls
{
    public class Spinner : Control
    {
        static Spinner()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Spinner), new FrameworkPropertyMetadata(typeof(Spinner)));
        }
    }
}
