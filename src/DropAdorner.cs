/*
 * Draws a thin insertion marker over a UI element to show where an item will be placed. The
 * constructor attaches the adorner to the element's adorner layer right away. OnRender paints a
 * 4-unit bar with Brush along the left or top edge, and Dispose detaches it. Brush and Alignment
 * can be changed after construction, and OnRender reads them each time it runs.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace CSM.Controls
{
    /// <summary>
    /// Помощник для отображения места вставки элемента.
    /// </summary>
    public class DropAdorner : Adorner, IDisposable
    {
        private AdornerLayer _adornerLayer;

        public DropAdorner(UIElement adornedElement, Brush brush) : base(adornedElement)
        {
            Brush = brush;
            Alignment = Alignment.Left;
            // Keeps the marker out of hit testing so mouse and drag input reaches the elements
            // beneath it.
            IsHitTestVisible = false;
            IsEnabled = false;

            _adornerLayer = AdornerLayer.GetAdornerLayer(adornedElement);
            // GetAdornerLayer returns null when no adorner layer exists above the element, so the
            // marker could not be shown and construction fails.
            if (_adornerLayer == null)
            {
                throw new InvalidOperationException();
            }

            _adornerLayer.Add(this);
        }

        public DropAdorner(UIElement adornedElement) : this(adornedElement, Brushes.LightGray)
        {
        }

        #region Properties

        public Brush Brush { get; set; }

        public Alignment Alignment { get; set; }

        #endregion Properties

        #region IDisposable Members

        public void Dispose()
        {
            // The layer reference is cleared after removal, so further Dispose calls do nothing.
            if (_adornerLayer == null) return;
            _adornerLayer.Remove(this);
            _adornerLayer = null;
        }

        #endregion IDisposable Members

        protected override void OnRender(DrawingContext dc)
        {
            var width = AdornedElement.RenderSize.Width;
            var height = AdornedElement.RenderSize.Height;

            var rect = new Rect();
            switch (Alignment)
            {
                case Alignment.Left:
                    // The rectangle stays at (0,0). For a 100 by 30 element, Left gives a 4 by 30
                    // bar and Top gives a 100 by 4 bar.
                    rect.Size = new Size(4, height);
                    break;
                case Alignment.Top:
                    rect.Size = new Size(width, 4);
                    break;
                default:
                    throw new NotImplementedException();
            }

            dc.DrawRectangle(Brush, null, rect);
        }
    }
}
