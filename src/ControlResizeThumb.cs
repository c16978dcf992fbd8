/*
 * A Thumb that resizes an element while it is dragged: each DragDelta becomes a width or height
 * change on Target, or on the thumb's visual parent when Target is unset. Alignment names the edge
 * the thumb sits on, and so which axis and which sign of the drag apply. The new size is clamped
 * by the thumb's own Target* limits, which fall back to the target's MinWidth/MaxWidth or
 * MinHeight/MaxHeight when a limit is NaN, and is written with SetCurrentValue.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CSM.Controls
{
    public class ControlResizeThumb : Thumb
    {
        public static readonly DependencyProperty AlignmentProperty =
            DependencyProperty.Register("Alignment", typeof (Alignment), typeof (ControlResizeThumb),
                new FrameworkPropertyMetadata(Alignment.Left));

        public static readonly DependencyProperty TargetProperty =
            DependencyProperty.Register("Target", typeof (FrameworkElement), typeof (ControlResizeThumb));

        /// <summary>
        /// NaN means no override, so the target's own minimum or maximum is used instead.
        /// </summary>
        public static readonly DependencyProperty TargetMinWidthProperty =
            DependencyProperty.Register("TargetMinWidth", typeof (double), typeof (ControlResizeThumb),
                new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty TargetMaxWidthProperty =
            DependencyProperty.Register("TargetMaxWidth", typeof (double), typeof (ControlResizeThumb),
                new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty TargetMinHeightProperty =
            DependencyProperty.Register("TargetMinHeight", typeof (double), typeof (ControlResizeThumb),
                new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty TargetMaxHeightProperty =
            DependencyProperty.Register("TargetMaxHeight", typeof (double), typeof (ControlResizeThumb),
                new PropertyMetadata(double.NaN));

        
        static ControlResizeThumb()
        {
            // Lets a theme style keyed on this type supply the thumb's template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof (ControlResizeThumb),
                new FrameworkPropertyMetadata(typeof (ControlResizeThumb)));
        }

        public Alignment Alignment
        {
            get { return (Alignment) GetValue(AlignmentProperty); }
            set { SetValue(AlignmentProperty, value); }
        }

        public FrameworkElement Target
        {
            get { return (FrameworkElement) GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }

        public double TargetMinWidth
        {
            get { return (double) GetValue(TargetMinWidthProperty); }
            set { SetValue(TargetMinWidthProperty, value); }
        }

        public double TargetMaxWidth
        {
            get { return (double) GetValue(TargetMaxWidthProperty); }
            set { SetValue(TargetMaxWidthProperty, value); }
        }

        public double TargetMinHeight
        {
            get { return (double) GetValue(TargetMinHeightProperty); }
            set { SetValue(TargetMinHeightProperty, value); }
        }

        public double TargetMaxHeight
        {
            get { return (double) GetValue(TargetMaxHeightProperty); }
            set { SetValue(TargetMaxHeightProperty, value); }
        }

        public ControlResizeThumb()
        {
            DragDelta += OnDragDelta;
        }

        /// <summary>
        /// The minimum is tested before the maximum, so when min exceeds max the result is min. NaN
        /// bounds are ignored, and any other result below zero becomes 0. Example: Limit(-5, NaN,
        /// NaN) gives 0, and Limit(50, 80, 60) gives 80.
        /// </summary>
        private static double Limit(double value, double min, double max)
        {
            if (!double.IsNaN(min) && value < min)
            {
                return min;
            }

            if (!double.IsNaN(max) && value > max)
            {
                return max;
            }

            return value < 0 ? 0 : value;
        }

        private double LimitTargetWidth(FrameworkElement target, double value)
        {
            return Limit(value, double.IsNaN(TargetMinWidth) ? target.MinWidth : TargetMinWidth,
                double.IsNaN(TargetMaxWidth) ? target.MaxWidth : TargetMaxWidth);
        }

        private void ResizeParentWidth(FrameworkElement target, double delta)
        {
            double newWidth = LimitTargetWidth(target, target.Width - delta);
            // SetCurrentValue changes the width without changing the property's value source, so a
            // binding or style setter on Width is not replaced.
            target.SetCurrentValue(WidthProperty, newWidth);
        }

        private double LimitTargetHeight(FrameworkElement target, double value)
        {
            return Limit(value, double.IsNaN(TargetMinHeight) ? target.MinHeight : TargetMinHeight,
                double.IsNaN(TargetMaxHeight) ? target.MaxHeight : TargetMaxHeight);
        }

        private void ResizeParentHeight(FrameworkElement target, double delta)
        {
            double newHeight = LimitTargetHeight(target, target.Height - delta);
            target.SetCurrentValue(HeightProperty, newHeight);
        }

        private FrameworkElement GetResizeTarget()
        {
            // An explicit Target wins; otherwise the visual parent is resized, and a parent that
            // is not a FrameworkElement yields null.
            return Target ?? (VisualParent as FrameworkElement);
        }

        private void OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            FrameworkElement target = GetResizeTarget();

            if (target == null)
            {
                return;
            }

            // A Left or Top thumb shrinks the target as it moves right or down, so the change is
            // subtracted unchanged, while Right and Bottom negate it first. Example: a Right thumb
            // dragged 10 to the right on a 200-wide target gives 200 - (-10) = 210. A value that
            // matches none of these four cases leaves the target unchanged.
            switch (Alignment)
            {
                case Alignment.Left:
                    ResizeParentWidth(target, e.HorizontalChange);
                    break;

                case Alignment.Right:
                    ResizeParentWidth(target, -e.HorizontalChange);
                    break;

                case Alignment.Top:
                    ResizeParentHeight(target, e.VerticalChange);
                    break;

                case Alignment.Bottom:
                    ResizeParentHeight(target, -e.VerticalChange);
                    break;
            }
        }
    }
}
