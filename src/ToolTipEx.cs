/*
 * A tooltip control with two string dependency properties, Title and Description, each null by
 * default, for its default style to lay out.
 */
using System.Windows;
using System.Windows.Controls;

namespace CSM.Controls
{
    /// <summary>
    /// A tooltip of two lines: a bold title over a description.
    /// </summary>
    public class ToolTipEx : ToolTip
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(ToolTipEx), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register("Description", typeof(string), typeof(ToolTipEx), new FrameworkPropertyMetadata(null));

        static ToolTipEx()
        {
            // Keys the default style by ToolTipEx rather than ToolTip, so WPF looks for this
            // type's own theme style; ThemeInfo's SourceAssembly setting makes it search this
            // assembly's generic dictionary.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolTipEx), new FrameworkPropertyMetadata(typeof(ToolTipEx)));
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }
    }
}
