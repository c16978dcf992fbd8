/*
 * Turns a bound value into display text for WPF bindings: null gives an empty string, enums go
 * through EnumToStringConverter, and everything else uses its own ToString; converting back is not
 * supported.
 */
using CSM.Common;
using System;
using System.Globalization;
using System.Windows.Data;

namespace CSM.Controls.Converters
{
    public class ToStringCoverter : IValueConverter
    {
        #region IValueConverter Members

        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (null == value)
                return String.Empty;

            if (value is Enum)
                return EnumToStringConverter.Convert((Enum)value);

            return value.ToString();
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
