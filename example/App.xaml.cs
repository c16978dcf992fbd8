using System.Windows;

namespace CSM.Controls.Example
{
    public partial class App : Application
    {
    }
}
