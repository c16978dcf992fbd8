/*
 * Shows a bound value of type T as Visible when it equals the converter parameter, or any element
 * of a T[] parameter, and Collapsed otherwise; any other input throws.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace CSM.Controls.Converters
{
    public class ValueEqualsParameterVisibilityConverter<T> : IValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) throw new ArgumentNullException();
            if (!CheckType(value, typeof(T))) throw new ArgumentException();
            if (targetType != typeof(Visibility)) throw new ArgumentException();
            if (parameter == null) throw new ArgumentNullException();

            // A single T parameter is tested first, and then only an exact T[] array is accepted.
            if (CheckType(parameter, typeof(T)))
            {
                // Equality uses the value's own Equals override, so reference types without one
                // compare by reference.
                return value.Equals(parameter) ? Visibility.Visible : Visibility.Collapsed;
            }

            if (parameter.GetType() == typeof(T[]))
            {
                T[] typedArray = (T[])parameter;
                return typedArray.Any(item => value.Equals(item)) ? Visibility.Visible : Visibility.Collapsed;
            }

            throw new ArgumentException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private static bool CheckType(object obj, Type type)
        {
            if (obj == null) throw new ArgumentNullException();
            Type t = obj.GetType();
            // IsSubclassOf ignores interfaces, so when T is an interface no value ever matches and
            // Convert throws.
            return t == type || t.IsSubclassOf(type);
        }
    }
}
