using CSM.Common.Properties;
using System.Windows.Controls;

namespace CSM.Controls
{
    public partial class MessageBoxView : UserControl
    {
        public MessageBoxView()
        {
            InitializeComponent();
            // Gives the prompt box keyboard focus once the view is shown in its window.
            Loaded += (sender, e) => PromptTextBox.Focus();
        }
    }
}
