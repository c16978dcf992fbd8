/*
 * Declares a plain control with no behaviour of its own, whose template comes from the default
 * style keyed to its type.
 */
using System.Windows;
using System.Windows.Controls;

namespace CSM.Controls
{
    public class DialogTitleView : Control
    {
        static DialogTitleView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DialogTitleView), new FrameworkPropertyMetadata(typeof(DialogTitleView)));
        }
    }
}
