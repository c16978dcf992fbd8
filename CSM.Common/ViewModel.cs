using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace CSM.MVVM
{
    /// <summary>
    /// Base of view models: change notification and the texts and icon a view shows for it.
    /// </summary>
    public class ViewModel : Common.NotifyPropertyChanged
    {
        private string _name;
        private string _title;
        private string _description;
        private string _icon;

        /// <summary>
        /// Identifies the view model, for example in saved view state.
        /// </summary>
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        /// <summary>
        /// A secondary text shown under the title.
        /// </summary>
        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        /// <summary>
        /// The key of the icon resource shown beside the title.
        /// </summary>
        public string Icon
        {
            get => _icon;
            set => SetProperty(ref _icon, value);
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged; returns false, and does nothing, when the
        /// value is unchanged.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
