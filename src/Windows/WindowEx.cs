using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using CSM.Common;

namespace CSM.Controls.Windows
{
    /// <summary>
    /// A window that follows the size Windows suggests when it moves to a display of another DPI
    /// (WM_DPICHANGED), unless told to ignore it, and that can be placed in device pixels.
    /// </summary>
    public class WindowEx : Window
    {
        /// <summary>
        /// True keeps the window's place and size on a DPI change; its owner places it.
        /// </summary>
        public bool IgnoreDpiChangedSuggestedSize { get; set; }

        /// <summary>
        /// Moves and sizes the window in device pixels.
        /// </summary>
        public void Move(Rectangle devicePixels)
        {
            var handle = new WindowInteropHelper(this).Handle;
            if (handle == IntPtr.Zero)
                return;

            NativeMethods.SetWindowPos(handle, IntPtr.Zero, devicePixels.X, devicePixels.Y, devicePixels.Width, devicePixels.Height,
                NativeMethods.SWP_NOZORDER | NativeMethods.SWP_NOACTIVATE);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle)?.AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == NativeMethods.WM_DPICHANGED && !IgnoreDpiChangedSuggestedSize)
                Move(new DpiChangedParameters(wParam, lParam).SuggestPosition);

            return IntPtr.Zero;
        }
    }
}
