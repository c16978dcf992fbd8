using CSM.Common.Properties;
using System.Windows.Controls;

namespace CSM.Controls
{
    public partial class MessageBoxView : UserControl
    {
        public MessageBoxView()
        {
            InitializeComponent();
            // Gives the prompt box keyboard focus as soon as the view is created.
            PromptTextBox.Focus();
        }
    }
}
