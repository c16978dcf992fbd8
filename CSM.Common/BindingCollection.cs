using System.Collections.ObjectModel;

namespace CSM.Common
{
    /// <summary>
    /// An observable list meant as the ItemsSource of a bound control.
    /// </summary>
    public class BindingCollection<T> : ObservableCollection<T>
    {
    }
}
