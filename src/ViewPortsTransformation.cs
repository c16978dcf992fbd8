using System.Windows;

namespace CSM.Controls
{
    /// <summary>
    /// The zoom and pan rectangle of a scene's viewport layout, in normalised scene units,
    /// inherited down the tree. Rect.Empty means no transformation.
    /// </summary>
    public static class ViewPortsTransformation
    {
        public static readonly DependencyProperty TransformationProperty =
            DependencyProperty.RegisterAttached("Transformation", typeof(Rect), typeof(ViewPortsTransformation),
                new FrameworkPropertyMetadata(Rect.Empty, FrameworkPropertyMetadataOptions.Inherits));

        public static Rect GetTransformation(DependencyObject obj)
        {
            return (Rect)obj.GetValue(TransformationProperty);
        }

        public static void SetTransformation(DependencyObject obj, Rect value)
        {
            obj.SetValue(TransformationProperty, value);
        }
    }
}
