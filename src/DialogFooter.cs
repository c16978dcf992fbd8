/*
 * Declares a content control that takes its default look from the style keyed to its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace CSM.Controls
{
    public class DialogFooter : ContentControl
    {
        static DialogFooter()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DialogFooter), new FrameworkPropertyMetadata(typeof(DialogFooter)));
        }
    }
}
