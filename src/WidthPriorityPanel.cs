/*
 * Lays children out in a single row and gives width first to children whose WidthPriority attached
 * property is true. Measuring hands each child only the width left over by the children measured
 * before it. Arranging places children left to right at their desired sizes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace CSM.Controls
{
    public class WidthPriorityPanel : Panel
    {
        /// <summary>
        /// Changing the flag on a child invalidates the panel's measure and arrange.
        /// </summary>
        public static readonly DependencyProperty WidthPriorityProperty =
            DependencyProperty.RegisterAttached("WidthPriority", typeof (bool), typeof (WidthPriorityPanel),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                                                     FrameworkPropertyMetadataOptions.AffectsParentArrange));

        public static bool GetWidthPriority(DependencyObject d)
        {
            return (bool) d.GetValue(WidthPriorityProperty);
        }

        public static void SetWidthPriority(DependencyObject d, bool value)
        {
            d.SetValue(WidthPriorityProperty, value);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            Size desiredSize = default(Size);

            double totalWidth = availableSize.Width;

            // OrderByDescending puts true before false and keeps the original order among equals.
            // Example: with 300 available, a priority child wanting 200 leaves 100 for the rest,
            // and a remainder that would go negative is held at 0.
            foreach (UIElement child in Children.Cast<UIElement>().OrderByDescending(GetWidthPriority))
            {
                child.Measure(new Size(totalWidth, availableSize.Height));

                Size childSize = child.DesiredSize;

                totalWidth -= childSize.Width;
                if (totalWidth < 0)
                {
                    totalWidth = 0;
                }

                desiredSize.Width += childSize.Width;
                desiredSize.Height = Math.Max(desiredSize.Height, childSize.Height);
            }

            // Fills the available space on any finite axis and reports the content size only on an
            // infinite one.
            return new Size(
                double.IsPositiveInfinity(availableSize.Width) ? desiredSize.Width : availableSize.Width,
                double.IsPositiveInfinity(availableSize.Height) ? desiredSize.Height : availableSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double x = 0;
            // Children are placed in Children order, not priority order.
            foreach (UIElement uiElement in Children)
            {
                uiElement.Arrange(new Rect(x, 0, uiElement.DesiredSize.Width, uiElement.DesiredSize.Height));
                x += uiElement.DesiredSize.Width;
            }

            return finalSize;
        }
    }
}
