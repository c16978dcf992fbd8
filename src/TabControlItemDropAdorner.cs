/*
 * Marks a tab's drop position during a drag by drawing a 4-pixel vertical bar along the adorned
 * element's left edge. The constructor adds the adorner to the element's adorner layer at once,
 * and Dispose removes it; later Dispose calls do nothing.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace CSM.Controls
{
    /// <summary>
    /// ドラッグされて Drop されるのを待っている TabControlItem に挿入位置を示す Adorner を表示するクラスです。
    /// </summary>
    public class TabControlItemDropAdorner : Adorner, IDisposable
    {
        private readonly Brush _brush;
        private AdornerLayer _adornerLayer;

        /// <summary>
        /// TabControlItemDropAdorner クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="adornedElement">Adorner を追加するエレメント。</param>
        /// <param name="brush">線の描画に使用する Brush。</param>
        public TabControlItemDropAdorner(UIElement adornedElement, Brush brush)
            : base(adornedElement)
        {
            _brush = brush;
            Alignment = Alignment.Left;

            // Hit testing is turned off so the bar does not take mouse or drag input meant for the
            // element beneath.
            IsHitTestVisible = false;
            IsEnabled = false;

            _adornerLayer = AdornerLayer.GetAdornerLayer(adornedElement);
            // No adorner layer exists above the element, so the bar cannot be shown.
            if (_adornerLayer == null)
            {
                throw new InvalidOperationException();
            }

            _adornerLayer.Add(this);
        }

        /// <summary>
        /// Adorner の配置を取得または設定します。
        /// </summary>
        public Alignment Alignment
        {
            get;
            set;
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (_adornerLayer == null)
            {
                return;
            }

            _adornerLayer.Remove(this);
            // Clearing the layer makes repeated Dispose calls return early.
            _adornerLayer = null;
        }

        #endregion

        protected override void OnRender(DrawingContext dc)
        {
            double height = AdornedElement.RenderSize.Height;
            // For a 24-pixel-high tab this fills a 4×24 rectangle at the origin, with no outline
            // because the pen is null.
            dc.DrawRectangle(_brush, null, new Rect(new Point(0, 0), new Size(4, height)));
        }
    }
}
