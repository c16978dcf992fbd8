/*
 * Exposes a since/till date pair as two-way-bindable dependency properties on a user control whose
 * layout comes from its XAML. The code-behind holds no logic beyond registering and wrapping the
 * two values.
 */
using System.Windows;
using System.Windows.Controls;

namespace CSM.Controls
{
    /// <summary>
    /// Interaction logic for IntervalPickerLight.xaml
    /// </summary>
    public partial class IntervalPickerLight : UserControl
    {
        /// <summary>
        /// The default is DateTime.Today, read once when the static field is initialised. A control
        /// created after midnight in the same process still defaults to the earlier day. Two-way by
        /// default means a plain binding writes user edits back to its source.
        /// </summary>
        public static readonly DependencyProperty SinceProperty =
            DependencyProperty.Register("Since", typeof(System.DateTime), typeof(IntervalPickerLight),
                new FrameworkPropertyMetadata(System.DateTime.Today, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Same captured default and binding mode as Since.
        /// </summary>
        public static readonly DependencyProperty TillProperty =
            DependencyProperty.Register("Till", typeof(System.DateTime), typeof(IntervalPickerLight),
                new FrameworkPropertyMetadata(System.DateTime.Today, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public IntervalPickerLight()
        {
            InitializeComponent();
        }

        public System.DateTime Since
        {
            get { return (System.DateTime)GetValue(SinceProperty); }
            set { SetValue(SinceProperty, value); }
        }

        public System.DateTime Till
        {
            get { return (System.DateTime)GetValue(TillProperty); }
            set { SetValue(TillProperty, value); }
        }
    }
}
