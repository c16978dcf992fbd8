/*
 * Picks a font size for a display item's label so that short labels render larger. The
 * single-value Convert returns a fixed 36 or 14 points. The multi-value Convert, which is the
 * IMultiValueConverter entry point, scales a supplied item size instead.
 */
using System;
using System.Windows.Data;
using CSM.Common;
using CSM.Common.Extensions;

namespace CSM.Controls
{
	public class DisplayControlItemFontSizeConverter : IMultiValueConverter
	{
		private const double BigFontSize = 36;
		private const double SmallFontSize = 14;

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Only a double target is accepted. A null value is treated like a short label and
			// gets the big size.
			if (targetType != typeof (double))
				throw new ArgumentException();
			if (value == null)
				return BigFontSize;

			var display = value as string;
			if (!(value is string))
				throw new ArgumentException();

			// Example: "1" or "12" (length up to 2) gives 36, and "Main" gives 14.
			return display.Length <= 2 ? BigFontSize : SmallFontSize;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		public object Convert(object[] valuesParam, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var values = new MultiValueConverterValues(valuesParam);

			var itemSize = values.GetNext<double>();
			// The inputs are read as a double item size and then a string label. Example: an item
			// size of 40 with label "3" gives 40, while label "DP-1" gives 20.
			return values.GetNext<string>().Length > 2 ? itemSize / 2 : itemSize;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
