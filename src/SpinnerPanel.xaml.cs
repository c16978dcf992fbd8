using System.Windows.Controls;

namespace CSM.Controls
{
    /// <summary>
    /// Interaction logic for SpinnerPanel.xaml
    /// </summary>
    public partial class SpinnerPanel : UserControl
    {
        /// <summary>
        /// Appearance comes from SpinnerPanel.xaml. The code adds no behaviour.
        /// </summary>
        public SpinnerPanel()
        {
            InitializeComponent();
        }
    }
}
