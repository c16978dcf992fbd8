/*
 * Builds GridViewColumns from arbitrary column descriptors: subclasses supply a header title and
 * the cell DataTemplate as XAML text, which CreateGridViewColumn parses with XamlReader. The
 * generic subclass casts each descriptor to TColumn so implementers work with a typed column.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xml;

namespace CSM.Controls.Behaviors {
	public abstract class DynamicGridViewColumnProvider<TColumn> : DynamicGridViewColumnProvider {
		protected abstract string GetColumnTitle(TColumn column);
		protected abstract string GetColumnCellTemplate(TColumn column);

		protected override string GetColumnTitle(object column) {
			return GetColumnTitle((TColumn)column);
		}

		protected override string GetColumnCellTemplate(object column) {
			return GetColumnCellTemplate((TColumn)column);
		}
	}

	public abstract class DynamicGridViewColumnProvider : IDynamicGridViewColumnProvider {
		/// <summary>
		/// Produces a DataTemplate showing a TrimmedTextBlock bound to path; path is pasted into
		/// the Binding markup exactly as given.
		/// </summary>
		public static string CreateTrimmedTextBlockCellDataTemplate(string path) {
			return
				@"
				<DataTemplate
					xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
					xmlns:controls=""clr-namespace:CSM.Controls;assembly=CentralServerMonitor.Controls"">
						<controls:TrimmedTextBlock Text=""{Binding Path=" + path + @"}"" />
				</DataTemplate>";
		}

		public GridViewColumn CreateGridViewColumn(object column) {
			var dataTemplate =
				(DataTemplate)XamlReader.Load(XmlReader.Create(new StringReader(GetColumnCellTemplate(column))));
			return new GridViewColumn {
				Header = GetColumnTitle(column),
				CellTemplate = dataTemplate
			};
		}

		protected abstract string GetColumnTitle(object column);
		protected abstract string GetColumnCellTemplate(object column);
	}
}
