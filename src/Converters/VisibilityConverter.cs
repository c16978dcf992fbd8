using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CSM.Controls.Converters
{
    /// <summary>
    /// Shows an element for a value that is true, or set: not null, not an empty text. Derived
    /// converters choose how it is hidden.
    /// </summary>
    public abstract class VisibilityConverter : IValueConverter
    {
        protected abstract Visibility GetHiddenVisibility();

        protected virtual bool Convert(object value)
        {
            switch (value)
            {
                case null:
                    return false;
                case bool flag:
                    return flag;
                case string text:
                    return text.Length > 0;
                default:
                    return true;
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value) ? Visibility.Visible : GetHiddenVisibility();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
