using System;
using System.Windows;
using System.Windows.Interop;
using CSM.Common;

namespace CSM.Controls.Windows
{
    public static class WindowHelper
    {
        /// <summary>
        /// True when the window or one of its owners is minimised, as Windows sees it; WindowState
        /// lags behind when all windows are minimised at once.
        /// </summary>
        public static bool IsMinimized(Window window)
        {
            for (var w = window; w != null; w = w.Owner)
            {
                var handle = new WindowInteropHelper(w).Handle;
                if (w.WindowState == WindowState.Minimized || (handle != IntPtr.Zero && NativeMethods.IsIconic(handle)))
                    return true;
            }
            return false;
        }
    }
}
