using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Matrix = System.Drawing.Drawing2D.Matrix;
using RectangleF = System.Drawing.RectangleF;

namespace CSM.Common
{
    /// <summary>
    /// An area made of rectangles, kept in a GDI+ region.
    /// </summary>
    /// <remarks>
    /// GDI+ rounds a region's scans to whole units, and callers pass fractions (0 to 1), so
    /// coordinates are scaled by <see cref="Scale"/> going in and coming out.
    /// </remarks>
    public sealed class Region : IDisposable
    {
        private const float Scale = 10000f;

        private readonly System.Drawing.Region _region = new System.Drawing.Region();

        public Region()
        {
            _region.MakeEmpty();
        }

        /// <summary>
        /// The region becomes the union of the rectangles.
        /// </summary>
        public void SetRectangles(Rect[] rects)
        {
            _region.MakeEmpty();
            foreach (var rect in rects)
                _region.Union(ToGdi(rect));
        }

        /// <summary>
        /// The region as rectangles that do not overlap.
        /// </summary>
        public Rect[] GetRectangles()
        {
            using (var matrix = new Matrix())
            {
                return _region.GetRegionScans(matrix)
                    .Select(r => new Rect(r.X / Scale, r.Y / Scale, r.Width / Scale, r.Height / Scale))
                    .ToArray();
            }
        }

        /// <summary>
        /// Combines the rectangle with the region by the mode: union, intersection, exclusive or,
        /// or exclusion.
        /// </summary>
        public void Union(GeometryCombineMode mode, Rect rect)
        {
            var gdiRect = ToGdi(rect);
            switch (mode)
            {
                case GeometryCombineMode.Union:
                    _region.Union(gdiRect);
                    break;
                case GeometryCombineMode.Intersect:
                    _region.Intersect(gdiRect);
                    break;
                case GeometryCombineMode.Xor:
                    _region.Xor(gdiRect);
                    break;
                case GeometryCombineMode.Exclude:
                    _region.Exclude(gdiRect);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(mode));
            }
        }

        public void Dispose()
        {
            _region.Dispose();
        }

        private static RectangleF ToGdi(Rect rect)
        {
            return new RectangleF((float)rect.X * Scale, (float)rect.Y * Scale, (float)rect.Width * Scale, (float)rect.Height * Scale);
        }
    }
}
