/*
 * Formats an integer minute or second as two digits for display, so 5 shows as "05". It parses
 * edited text back to an int, and text that does not parse is passed back unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CSM.Controls
{
	public class MinuteSecondToStringConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
		{
			if( value is int )
			{
				return( ( (int)value ).ToString( "00" ) );
			}
			return string.Empty;
		}

		public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
		{
			var stringValue = value as string;
			if( stringValue != null && int.TryParse( stringValue, out var intValue ) )
			{
				return( intValue );
			}

			return value;
		}

		#endregion
	}
}
