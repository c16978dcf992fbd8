/*
 * Writes the items of a ListView shown through a GridView to a CSV file. The helper first takes
 * each column's binding path, either from the column's DisplayMemberBinding or from a TextBlock or
 * DateTimeBlock in a generated row's cell. It then walks ItemsSource and reads each path on every
 * item by reflection. Columns without a binding are left out of both the header and the rows.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Ralsavel.Diagnostics;
using CSM.Common;
using CSM.Common.Extensions;
using CSM.Common.Properties;
using Clt;

namespace CSM.Controls.Helpers
{
	public class GridViewCsvHelper
	{
		private readonly ListView _source;
		private readonly GridView _gridView;
		private readonly string _separator;
		private readonly bool _showHeader;

		public static void ExportToCsv(ListView source, string filename, string separator = ",", bool showHeader = false)
		{
			var helper = new GridViewCsvHelper(source, separator, showHeader);
			helper.ExportToCsv(filename);
		}

		// if needed, can be made public
		private GridViewCsvHelper(ListView source, string separator, bool showHeader)
		{
			_source = source;
			_gridView = _source.View as GridView;
			// Fails at once when the View is not a GridView, because the columns and cells are
			// read from it.
			if (_gridView == null)
			{
				throw new InvalidCastException(Resources.GridViewCsvHelper_GetCsvString_Source_List_View_does_not_contain_Grid_for_export);
			}
			_separator = separator;
			_showHeader = showHeader;
		}

		private void ExportToCsv(String filename)
		{
			String csv = GetCsvString();
			File.WriteAllText(filename, csv);
		}

		private static string EscapeString(string str)
		{
			// Inner quotes are doubled and the whole value is then wrapped, so He said "hi"
			// becomes "He said ""hi""", and separators inside a value stay in one field.
			str = str.Replace("\"", "\"\"");
			return string.Format("\"{0}\"", str);
		}

		private static String FormatValue(object value, ITimeZone timeZone)
		{
			if (value == null)
			{
				return String.Empty;
			}
			else if (value is DateTime)
			{
				DateTime t = (DateTime)value;
				// The DateTime is first moved into the ListView's time zone and then written with
				// the current culture's general "G" pattern.
				return timeZone.ToLocal(t).ToString("G");
			}
			else
			{
				return value.ToString();
			}
		}

		private String GetCsvString()
		{
			StringBuilder sb = new StringBuilder();
			List<String> headers;
			var propNames = GetBindings(out headers);

			if (_showHeader)
			{
				foreach (String header in headers)
				{
					sb.Append(EscapeString(header));
					// The separator follows every field, including the last, so every line ends
					// with a trailing separator.
					sb.Append(_separator);
				}
				sb.AppendLine();
			}

			ITimeZone timeZone = Behaviors.DateTimePresentation.GetTimeZone(_source);

			foreach (Object rowObj in _source.ItemsSource)
			{
				foreach (String col in propNames)
				{
					var str = FormatValue(GetPropValue(rowObj, col), timeZone);
					str = EscapeString(str);
					sb.Append(str);
					sb.Append(_separator);
				}
				sb.AppendLine();
			}
			return sb.ToString();
		}

		private static Binding FindBinding(DependencyObject d)
		{
			int childCount = VisualTreeHelper.GetChildrenCount(d);
			for (int i = 0; i < childCount; i++)
			{
				var child = VisualTreeHelper.GetChild(d, i);

				// Only the cell's direct children are checked, and the first child of a listed
				// type that has a binding on its listed property wins.
				foreach (var pair in KnownBindingProperties)
				{
					if (pair.Key.IsInstanceOfType(child))
					{
						Binding b = BindingOperations.GetBinding(child, pair.Value);
						if (b != null)
						{
							return b;
						}
					}
				}
			}
			return null; // No bindings found
		}

		private static readonly Dictionary<Type, DependencyProperty> KnownBindingProperties = new Dictionary<Type, DependencyProperty>
		{
			{typeof(TextBlock), TextBlock.TextProperty},
			{typeof(Controls.DateTimeBlock), Controls.DateTimeBlock.ValueProperty},
		};

		private List<String> GetBindings(out List<String> headers)
		{
			List<String> propNames = new List<String>();
			headers = new List<String>();

			// Paths come from a generated row, so the list needs at least one ListViewItem in its
			// visual tree; without one, no columns are found and each item becomes an empty line.
			ListViewItem item = _source.FindChild<ListViewItem>();
			if (item == null)
			{
				Trace.Assert(false);
				return propNames;
			}

			GridViewRowPresenter rowPresenter = item.FindChild<GridViewRowPresenter>();
			if (rowPresenter == null)
			{
				Trace.Assert(false);
				return propNames;
			}
			// One cell a column: a TextBlock for a display-member binding, else a ContentPresenter.
			var cells = VisualTreeHelperEx.FindAllChildren<FrameworkElement>(rowPresenter, false);

			// Cells are matched to columns by position, so this checks that one cell was found for
			// each column.
			Trace.Assert(cells.Count == _gridView.Columns.Count);
			int cols = _gridView.Columns.Count;
			for (int i = 0; i < cols; ++i)
			{
				// Cells are assumed to follow column order.
				Binding binding = _gridView.Columns[i].DisplayMemberBinding as Binding ?? FindBinding(cells[i]);

				// The header and the path are added together, which keeps the two lists aligned by
				// index.
				if (binding != null)
				{
					propNames.Add(binding.Path.Path);
					headers.Add(Convert.ToString(_gridView.Columns[i].Header));
				}
			}
			return propNames;
		}

		/// <summary>
		/// Example: for Items[2] it returns "2" and leaves prop as Items; a segment without '['
		/// returns null and stays unchanged.
		/// </summary>
		private static String RemovePropIndex(ref String prop)
		{
			int startIndex = prop.IndexOf('[');
			if (startIndex < 0)
			{
				return null;
			}
			int endIndex = prop.IndexOf(']');
			if (endIndex < 0 || startIndex > endIndex)
			{
				Trace.Assert(false);
				return null;
			}
			String index = prop.Substring(startIndex + 1, endIndex - startIndex - 1);
			prop = prop.Substring(0, startIndex);
			return index;
		}

		/// <summary>
		/// Returns false and leaves obj unchanged when the type has no such public property.
		/// </summary>
		private static Boolean GetPropValue(ref object obj, String name, String index = null)
		{
			Type t = obj.GetType();

			PropertyInfo info = t.GetProperty(name);
			if (info == null)
			{
				return false;
			}

			if (index != null)
			{
				// The path holds the index as text; the indexer may take an int, as a list's does.
				obj = info.GetValue(obj, new object[] { Convert.ChangeType(index, info.GetIndexParameters()[0].ParameterType) });
			}
			else
			{
				obj = info.GetValue(obj, null);
			}

			return true;
		}

		private static Object GetPropValue(Object obj, String name)
		{
			// Example: Order.Lines[0].Name reads Order, then Lines and its Item indexer with 0,
			// then Name. A missing property or a null along the way gives null, which is written
			// as an empty field.
			String[] parts = name.Split('.');
			foreach (string fieldName in parts)
			{
				String theProp = fieldName;
				String index = RemovePropIndex(ref theProp);
				if (!GetPropValue(ref obj, theProp) || obj == null)
				{
					return null;
				}

				if (index != null)
				{
					if (!GetPropValue(ref obj, "Item", index) || obj == null)
					{
						return null;
					}
				}
			}

			return obj;
		}
	}
}
