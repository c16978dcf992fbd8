using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Markup;
using System.Xml;

namespace CSM.Controls.Behaviors
{
	/// <summary>
	/// Provides the ability to dynamically add columns to ListView.
	/// For best performance, the ColumnSource should be an ObservableCollection.
	/// </summary>
	public class DynamicListViewColumns : Behavior<ListView>
	{
		#region ColumnsSource

		public static readonly DependencyProperty ColumnsSourceProperty =
			DependencyProperty.Register("ColumnsSource", typeof (IEnumerable<object>), typeof (DynamicListViewColumns),
			                            new FrameworkPropertyMetadata(null, OnColumnsSourceChanged));

		private IEnumerable<object> _columnsSource;

		public IEnumerable<object> ColumnsSource
		{
			get { return (IEnumerable<object>)GetValue(ColumnsSourceProperty); }
			set { SetValue(ColumnsSourceProperty, value); }
		}

		private static void OnColumnsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((DynamicListViewColumns)d).OnColumnsSourceChanged(e);
		}

		#endregion

		#region GridViewColumnProvider

		public static readonly DependencyProperty GridViewColumnProviderProperty =
			DependencyProperty.Register("GridViewColumnProvider", typeof (IDynamicGridViewColumnProvider), typeof (DynamicListViewColumns),
			                            new FrameworkPropertyMetadata(null, OnGridViewColumnProviderChanged));

		public IDynamicGridViewColumnProvider GridViewColumnProvider
		{
			get { return (IDynamicGridViewColumnProvider)GetValue(GridViewColumnProviderProperty); }
			set { SetValue(GridViewColumnProviderProperty, value); }
		}

		private static void OnGridViewColumnProviderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((DynamicListViewColumns)d).OnGridViewColumnProviderChanged(e);
		}

		#endregion

		/// <summary>
		/// Only the columns this behavior added, in source order, so columns declared in XAML are
		/// never removed and a Remove index maps straight to a column.
		/// </summary>
		private readonly List<GridViewColumn> _dynamicColumns = new List<GridViewColumn>();

		protected GridView GridView
		{
			// Assumes the ListView's View is a GridView; any other view makes this cast throw.
			get { return (GridView)AssociatedObject.View; }
		}

		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.Loaded += OnAssociatedObjectLoaded;
			AssociatedObject.Unloaded += OnAssociatedObjectUnloaded;
		}

		protected override void OnDetaching()
		{
			AssociatedObject.Loaded -= OnAssociatedObjectLoaded;
			AssociatedObject.Unloaded -= OnAssociatedObjectUnloaded;
			// As on Unloaded: the source is unhooked and the columns added here are removed.
			ReleaseColumnsSource();
			base.OnDetaching();
		}

		/// <summary>
		/// Each call parses a fresh template, so no template instance is shared between columns.
		/// </summary>
		private DataTemplate CreateDefaultCellDataTemplate()
		{
			string xaml = @"
				<DataTemplate
					xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"">
						<ContentPresenter />
				</DataTemplate>" ;
			return (DataTemplate)XamlReader.Load(
				XmlReader.Create(new System.IO.StringReader(xaml)));
		}

		/// <summary>
		/// A provider, when set, builds the whole column; otherwise the item becomes the header and
		/// the cell shows the row data through a plain ContentPresenter.
		/// </summary>
		private GridViewColumn CreateGridViewColumn(object column)
		{
			var gridViewColumnProvider = GridViewColumnProvider;
			if (gridViewColumnProvider != null)
				return gridViewColumnProvider.CreateGridViewColumn(column);

			return new GridViewColumn
			       	{
			       		Header = column,
			       		CellTemplate = CreateDefaultCellDataTemplate()
			       	};
		}

		private void AddDynamicColumn(object column)
		{
			var gc = CreateGridViewColumn(column);
			GridView.Columns.Add(gc);
			_dynamicColumns.Add(gc);
		}

		private void ClearDynamicColumns()
		{
			foreach (var column in _dynamicColumns)
				GridView.Columns.Remove(column);
			_dynamicColumns.Clear();
		}

		/// <summary>
		/// Rebuilds all dynamic columns from the cached source; with no source, the dynamic columns
		/// are just removed.
		/// </summary>
		private void ResetDynamicColumns()
		{
			ClearDynamicColumns();

			if (_columnsSource == null)
				return;

			foreach (var column in _columnsSource)
				AddDynamicColumn(column);
		}

		/// <summary>
		/// Releasing first unhooks the old collection, so a source swap never leaves two
		/// CollectionChanged handlers live.
		/// </summary>
		private void LoadColumnsSource()
		{
			ReleaseColumnsSource();

			_columnsSource = ColumnsSource;
			var incc = _columnsSource as INotifyCollectionChanged;
			if (incc != null)
				incc.CollectionChanged += OnColumnsSourceCollectionChanged;

			ResetDynamicColumns();
		}

		private void ReleaseColumnsSource()
		{
			var incc = _columnsSource as INotifyCollectionChanged;
			if (incc != null)
				incc.CollectionChanged -= OnColumnsSourceCollectionChanged;

			_columnsSource = null;

			ClearDynamicColumns();
		}

		/// <summary>
		/// Unloaded releases the source, so a reload hooks it again; if a source is still held, it
		/// is already hooked and loading again is skipped.
		/// </summary>
		private void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e)
		{
			if (_columnsSource != null)
				return;

			LoadColumnsSource();
		}

		private void OnAssociatedObjectUnloaded(object sender, RoutedEventArgs e)
		{
			ReleaseColumnsSource();
		}

		/// <summary>
		/// Before Loaded, or before the behavior is attached, the value is only stored, and the
		/// Loaded handler picks it up, so columns are never built on an unloaded ListView.
		/// </summary>
		private void OnColumnsSourceChanged(DependencyPropertyChangedEventArgs e)
		{
			if (AssociatedObject == null || !AssociatedObject.IsLoaded)
				return;

			LoadColumnsSource();
		}

		/// <summary>
		/// This rebuilds even before Loaded, but the cached source is still null then, so it only
		/// clears.
		/// </summary>
		private void OnGridViewColumnProviderChanged(DependencyPropertyChangedEventArgs e)
		{
			ResetDynamicColumns();
		}

		/// <summary>
		/// Only single-item Add at the end and Remove are mirrored, plus Reset; an insert before the
		/// end, Move, Replace and multi-item changes throw.
		/// </summary>
		private void OnColumnsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Reset:
					ResetDynamicColumns();
					break;
				case NotifyCollectionChangedAction.Add:
					if (e.NewItems.Count != 1)
						throw new InvalidOperationException();

					// The source already holds the new item, so the last index is Count() - 1.
					if (e.NewStartingIndex != _columnsSource.Count() - 1)
						throw new NotImplementedException();

					// The new column is appended to the end, as the item was.
					AddDynamicColumn(e.NewItems[0]);
					break;
				case NotifyCollectionChangedAction.Remove:
					if (e.OldItems.Count != 1)
						throw new InvalidOperationException();

					// OldStartingIndex works here because _dynamicColumns keeps the same order as
					// the source.
					GridView.Columns.Remove(_dynamicColumns[e.OldStartingIndex]);
					_dynamicColumns.RemoveAt(e.OldStartingIndex);
					break;
				default:
					throw new NotImplementedException();
			}
		}
	}
}
