/*
 * Unpacks the DPI-change parameters: per-axis DPI from the halves of wParam, and a suggested
 * window rectangle from the RECT that lParam points to.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

using static CSM.Common.NativeMethods;

namespace CSM.Controls.Windows
{
    public class DpiChangedParameters
    {
        public DpiChangedParameters(
            IntPtr wParam,
            IntPtr lParam)
        {
            // For example, wParam 0x00600090 gives DpiX 144 and DpiY 96.
            DpiX = SignedLOWORD(wParam);
            DpiY = SignedHIWORD(wParam);
            SuggestPosition = Marshal
                .PtrToStructure<RECT>(lParam)
                .ToRectangle();
        }

        public int DpiX { get; set; }
        public int DpiY { get; set; }

        public Rectangle SuggestPosition { get; set; }

        public override string ToString()
        {
            return $"{{ DpiX {DpiX}, DpiY {DpiY}, SuggestPosition {SuggestPosition} }}";
        }
    }
}
