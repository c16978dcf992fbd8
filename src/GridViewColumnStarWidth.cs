/*
 * A ListView behavior for GridView column widths. On the first sizing, columns marked StarWidth
 * split the width left over after the other columns. On later size changes, every column that has
 * an explicit width and is not marked FixedWidth is rescaled in proportion to the change.
 * _lastWidth links the two phases: it stays NaN until initialization succeeds and afterwards holds
 * the usable width from the last adjustment.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CSM.Common;
using CSM.Common.Extensions;


namespace CSM.Controls
{
	public class GridViewColumnStarWidth : AttachableBehavior<ListView, GridViewColumnStarWidth>
	{
		/// <summary>
		/// Fallback used when no vertical scroll bar named PART_VerticalScrollBar is found.
		/// </summary>
		private const double ScrollWidth = 20; // default scroll width

		public static readonly DependencyProperty StarWidthProperty =
			DependencyProperty.RegisterAttached("StarWidth", typeof(bool), typeof(GridViewColumnStarWidth), 
				new UIPropertyMetadata(false, ColumnPropertyChanged));

		public static readonly DependencyProperty FixedWidthProperty =
			DependencyProperty.RegisterAttached("FixedWidth", typeof(bool), typeof(GridViewColumnStarWidth), 
				new UIPropertyMetadata(false, ColumnPropertyChanged));

		private double _lastWidth = double.NaN;
		/// <summary>
		/// Reads GridViewColumn's non-public DesiredWidth property, which holds the measured width
		/// of columns whose Width is NaN (Auto).
		/// </summary>
		private static readonly System.Reflection.PropertyInfo ColumnDesiredWidthProperty =
			typeof (GridViewColumn).GetProperty("DesiredWidth", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

		/// <summary>
		/// Only the static attached accessors work; these instance properties always throw.
		/// </summary>
		public bool StarWidth
		{
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}

		public bool FixedWidth
		{
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}

		public static bool GetStarWidth(DependencyObject obj)
		{
			return (bool)obj.GetValue(StarWidthProperty);
		}

		public static void SetStarWidth(DependencyObject obj, bool value)
		{
			obj.SetValue(StarWidthProperty, value);
		}

		public static bool GetFixedWidth(DependencyObject obj)
		{
			return (bool)obj.GetValue(FixedWidthProperty);
		}
		public static void SetFixedWidth(DependencyObject obj, bool value)
		{
			obj.SetValue(FixedWidthProperty, value);
		}

		protected override void OnAttached()
		{
			base.OnAttached();

			this.AssociatedObject.SizeChanged += OnListViewSizeChanged;

			// Handles attaching after load. The result is not stored, so _lastWidth stays NaN and
			// the first SizeChanged runs initialization again.
			if (AssociatedObject.IsLoaded) 
				InitializeAutoColumns();
		}

		protected override void OnDetaching()
		{
			this.AssociatedObject.SizeChanged -= OnListViewSizeChanged;

			base.OnDetaching();
		}

		/// <summary>
		/// Rejects setting StarWidth or FixedWidth on anything other than a GridViewColumn.
		/// </summary>
		private static void ColumnPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			if (!(obj is GridViewColumn))
				throw new InvalidOperationException();
		}

		private void OnListViewSizeChanged(object sender, SizeChangedEventArgs e)
		{
			// The first successful call records the width as the baseline, and every later call
			// compares against it.
			_lastWidth = double.IsNaN(_lastWidth) ? InitializeAutoColumns() : this.ProportionallyAdjustColumns();
		}

		private double GetGridViewWidth()
		{
			// substract the size of the margins and the paddings to the size of the control.
			var listViewWidth = this.AssociatedObject.ActualWidth -
				(AssociatedObject.Margin.Left + AssociatedObject.Margin.Right + AssociatedObject.Padding.Left + AssociatedObject.Padding.Right);

			// substract the scroll width of the associated object.
			var scrollBar = this.AssociatedObject.FindChild<ScrollBar>("PART_VerticalScrollBar");
			// Example: ActualWidth 500, no margin, padding 2 on each side and no scroll bar found
			// gives 500 - 4 - 20 = 476.
			var scrollWidth = scrollBar != null ? scrollBar.Width + 2 : ScrollWidth;

			return listViewWidth - scrollWidth;
		}

		private double GetColumnWidth(GridViewColumn column)
		{
			// If the a width is not NaN, then there is no need to check ColumnDesiredWidthProperty
			if (!double.IsNaN(column.Width))
				return column.Width;

			// "Width="Auto"" returns NaN for Width, so the column's desired width is read instead
			return (double)ColumnDesiredWidthProperty.GetValue(column);
		}

		private double InitializeAutoColumns()
		{
			var gridView = this.AssociatedObject.View as GridView;
			// Returning NaN keeps the behavior uninitialized, so the next size change tries again.
			if (gridView == null) 
				return double.NaN;

			var listViewWidth = GetGridViewWidth();
			var remainingSpace = listViewWidth;
			var autoColumns = new System.Collections.Generic.List<GridViewColumn>();
			foreach (GridViewColumn column in gridView.Columns)
			{
				if (GetStarWidth(column))
					autoColumns.Add(column);
				else
					remainingSpace -= GetColumnWidth(column);
			}

			if (autoColumns.Count == 0) 
				return listViewWidth;
			
			// Example: a width of 476 with one 100-wide column and two star columns gives each
			// star column (476 - 100) / 2 = 188. A negative remainder is assigned unchanged.
			var autoColumnWidth = remainingSpace / autoColumns.Count;
			foreach(var column in autoColumns)
				column.Width = autoColumnWidth;

			// The width is returned even when there are no star columns, so later resizes still
			// scale the columns.
			return listViewWidth;
		}

		private double ProportionallyAdjustColumns()
		{
			if (double.IsNaN(_lastWidth))
				throw new InvalidOperationException();

			var gridView = this.AssociatedObject.View as GridView;
			if (gridView == null) return _lastWidth;

			var newWidth = GetGridViewWidth();
			// Changes under one pixel are ignored and keep the old baseline.
			if (Math.Abs(newWidth - _lastWidth) < 1)
				return _lastWidth;

			double originalWidth = _lastWidth, newAutoWidth = newWidth;
			var autoColumns = new System.Collections.Generic.List<GridViewColumn>();
			foreach (GridViewColumn column in gridView.Columns)
			{
				// FixedWidth and Auto columns keep their width and are subtracted from both the
				// old and the new totals.
				if (GetFixedWidth(column) || double.IsNaN(column.Width))
				{
					var columnWidth = GetColumnWidth(column);
					originalWidth -= columnWidth;
					newAutoWidth -= columnWidth;
					continue;
				}

				autoColumns.Add(column);
			}

			if (newAutoWidth < 1)
				return _lastWidth;

			if (autoColumns.Count > 0)
			{
				foreach (var column in autoColumns)
				{
					// Example: the width goes from 476 to 576 with a fixed column of 100, so the
					// scaled space goes from 376 to 476 and a 188 column becomes 188 / 376 * 476 =
					// 238.
					column.Width = (column.Width / originalWidth) * newAutoWidth;
				}
			}

			// This becomes the new _lastWidth, so scaling compounds across successive resizes.
			return newWidth;
		}
	}
}
