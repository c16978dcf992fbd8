/*
 * Places each child into the next free cell in row-major order, leaving SkipCells empty cells
 * before a child, and grows or shrinks the row definitions to fit. Every measure pass first
 * recounts the rows and reassigns each child's Row and Column, then lets the base Grid measure
 * with those values.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CSM.Controls
{
    public class AutoGrid : Grid
    {
        #region Attached properties

        /// <summary>
        /// Number of empty cells left before the child. AffectsParentMeasure makes a change rerun
        /// the grid's layout pass below.
        /// </summary>
        public static readonly DependencyProperty SkipCellsProperty = DependencyProperty.RegisterAttached("SkipCells", typeof(int), typeof(AutoGrid),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        public static int GetSkipCells(DependencyObject obj)
        {
            return (int) obj.GetValue(SkipCellsProperty);
        }

        public static void SetSkipCells(DependencyObject obj, int value)
        {
            obj.SetValue(SkipCellsProperty, value);
        }
        #endregion

        /// <summary>
        /// Rows and cell positions are rewritten before the base measure, so Grid measures the
        /// children against the updated rows and Row/Column values.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            UpdateChildrenLayout();
            return base.MeasureOverride(constraint);
        }

        #region Private methods

        private void UpdateChildrenLayout()
        {
            UpdateRows();
            UpdateChildrenPositions();
        }

        private int GetColumnCount()
        {
            // With no column definitions the grid counts as one column, so each child lands in its
            // own row.
            return Math.Max(1, ColumnDefinitions.Count);
        }

        private int GetCellCount()
        {
            // Every child takes one cell, whatever its visibility, plus its SkipCells; for
            // example, three children where one skips 2 give 5 cells.
            var n = Children.Count;
            foreach (var child in Children)
            {
                n += GetSkipCells((DependencyObject) child);
            }
            return n;
        }

        private int GetRowCount()
        {
            var columns = GetColumnCount();
            var cells = GetCellCount();
            // Rounds up so a partly filled last row still gets a row: 5 cells over 2 columns give
            // 3 rows.
            return (int) Math.Ceiling((double) cells/columns);
        }

        private void UpdateRows()
        {
            var expected = GetRowCount();
            if (expected < RowDefinitions.Count)
            {
                // Surplus rows are cut from the end.
                RowDefinitions.RemoveRange(expected, RowDefinitions.Count - expected);
                return;
            }
            while (expected > RowDefinitions.Count)
            {
                // Added rows are Auto height, so each row sizes to its content.
                RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
            }
        }

        private void UpdateChildrenPositions()
        {
            var columns = GetColumnCount();
            var n = 0;
            foreach (var child in Children)
            {
                // The skip is applied before the child is placed. With 2 columns, A (skip 0) goes
                // to cell 0 (row 0, column 0), B (skip 1) to cell 2 (row 1, column 0) and C (skip
                // 0) to cell 3 (row 1, column 1).
                n += GetSkipCells((DependencyObject) child);

                var row = n / columns;
                var column = n % columns;

                SetRow((UIElement) child, row);
                // Without column definitions the child's Column value is left as it is.
                if (ColumnDefinitions.Count > 0)
                    SetColumn((UIElement) child, column);

                n += 1;
            }
        }
        #endregion
    }
}
