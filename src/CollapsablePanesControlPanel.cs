/*
 * Stacks pane items top to bottom over the whole available height. Hidden and collapsed panes take
 * their desired height, and the rest is split evenly among the expanded panes. Measure fills
 * _measureData with each child's index, state and height, and it sorts by state so the
 * non-expanded children are measured first, then sorts back by index. Arrange reads only those
 * stored heights.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Trace = Ralsavel.Diagnostics.Trace;

namespace CSM.Controls
{
    public class CollapsablePanesControlPanel : Panel
    {
        private ChildMeasureData[] _measureData = new ChildMeasureData[0];

        protected override Size MeasureOverride(Size availableSize)
        {
            // The leftover height is divided among the expanded panes, so an unbounded height,
            // such as a vertical StackPanel or ScrollViewer gives, is rejected.
            if (Double.IsPositiveInfinity(availableSize.Height))
            {
                throw new InvalidOperationException();
            }
            var n = Children.Count;

            if (_measureData.Length != n)
            {
                _measureData = new ChildMeasureData[n];
            }

            var expanded = 0;

            // Track state
            for (var i = 0; i < n; i++)
            {
                var child = Children[i] as CollapsablePanesControlItem;
                if (child == null)
                {
                    throw new InvalidOperationException();
                }

                var state = GetChildState(child);

                if (state == ChildState.Expanded)
                    expanded++;

                _measureData[i].Index = i;
                _measureData[i].State = state;
            }

            // Sorting on the enum order puts Hidden, then Collapsed, then Expanded entries last;
            // the sort by Index below restores the child order.
            Array.Sort(_measureData, (x, y) => x.State.CompareTo(y.State));

            var availableHeight = availableSize.Height;

            // Measure hidden and collapsed children
            var j = 0;
            for (; j < _measureData.Length; j++)
            {
                var child = Children[_measureData[j].Index];

                if (_measureData[j].State == ChildState.Expanded)
                    break;

                child.Measure(availableSize);
                var height = child.DesiredSize.Height;
                _measureData[j].Height = height;
                availableHeight -= height;
            }

            if (availableHeight < 0.0)
                availableHeight = 0.0;

            // Example: 400 available, two collapsed panes of 30 each and two expanded panes leave
            // 340, so each expanded pane gets 170. With no expanded pane the quotient is not
            // finite, but the loop below then has nothing left to measure.
            var actual = new Size(availableSize.Width, availableHeight / expanded);

            // Measure expanded children
            for (; j < _measureData.Length; j++)
            {
                Children[_measureData[j].Index].Measure(actual);
                // Stores the allotted share, not the desired size, so Arrange gives each expanded
                // pane exactly its share.
                _measureData[j].Height = actual.Height;
            }

            Array.Sort(_measureData, (x, y) => x.Index.CompareTo(y.Index));

            return availableSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Trace.Assert(_measureData.Length == Children.Count);
            double y = 0;
            for (var i = 0; i < _measureData.Length; i++)
            {
                var height = _measureData[i].Height;
                Children[_measureData[i].Index].Arrange(new Rect(0, y, finalSize.Width, height));
                y += height;
            }
            return finalSize;
        }

        private static ChildState GetChildState(CollapsablePanesControlItem child)
        {
            if (child.Visibility != Visibility.Visible)
                return ChildState.Hidden;
            if (!child.IsExpanded)
                return ChildState.Collapsed;
            return ChildState.Expanded;
        }

        private enum ChildState
        {
            Hidden,
            Collapsed,
            Expanded
        }

        /// <summary>
        /// A struct, so the indexed writes in MeasureOverride change the array entries in place.
        /// </summary>
        private struct ChildMeasureData
        {
            public int         Index;
            public ChildState  State;
            public double      Height;
        }
    }
}
