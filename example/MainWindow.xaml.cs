/*
 * Example window whose button handler passes this window to CSM.Controls.MessageBox.Show with a
 * yes/no/cancel question and writes the returned result into the Result text.
 */
using System.Windows;

namespace CSM.Controls.Example
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void OnShowMessageBox(object sender, RoutedEventArgs e)
        {
            var result = CSM.Controls.MessageBox.Show(this, "Save the changes?", "Example",
                MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
            Result.Text = "Result: " + result;
        }
    }
}
