using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CSM.Theme
{
    /// <summary>
    /// Draws the icon geometry named by IconName, a resource key, in its Foreground, stretched
    /// to its size (16 by 16 unless set).
    /// </summary>
    public class Icon : Control
    {
        private const double DefaultSize = 16;

        public static readonly DependencyProperty IconNameProperty =
            DependencyProperty.Register("IconName", typeof(string), typeof(Icon),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        static Icon()
        {
            ForegroundProperty.OverrideMetadata(typeof(Icon),
                new FrameworkPropertyMetadata(SystemColors.ControlTextBrush,
                    FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.AffectsRender));
        }

        public string IconName
        {
            get { return (string)GetValue(IconNameProperty); }
            set { SetValue(IconNameProperty, value); }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            return new Size(Math.Min(DefaultSize, constraint.Width), Math.Min(DefaultSize, constraint.Height));
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            return arrangeBounds;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // A transparent fill makes the whole icon area take clicks.
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));

            var geometry = string.IsNullOrEmpty(IconName) ? null : TryFindResource(IconName) as Geometry;
            if (geometry == null || geometry.IsEmpty())
                return;

            var bounds = geometry.Bounds;
            drawingContext.PushTransform(new MatrixTransform(
                RenderSize.Width / bounds.Width, 0, 0, RenderSize.Height / bounds.Height,
                -bounds.X * RenderSize.Width / bounds.Width, -bounds.Y * RenderSize.Height / bounds.Height));
            drawingContext.DrawGeometry(Foreground, null, geometry);
            drawingContext.Pop();
        }
    }
}
