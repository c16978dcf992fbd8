/*
 * Registers a Win32 window class under the given name, with a window procedure that passes every
 * message to DefWindowProcW. The constructor throws when RegisterClassW returns 0, for example for
 * a name that is already registered.
 */
namespace CSM.Controls.Scene
{
    using System;
    using System.Runtime.InteropServices;
    using CSM.Common;

    public class NativeWindowClass
    {
        public string Name { get; private set; }

        public NativeWindowClass(string name)
        {
            Name = name;
            _wndProc = WindowProc;
            
            var wndclass = new NativeMethods.WNDCLASS
            {
                lpszClassName = Name,
                lpfnWndProc = Marshal.GetFunctionPointerForDelegate(_wndProc),
                hbrBackground = IntPtr.Zero
            };

            int atom = NativeMethods.RegisterClassW(ref wndclass);
            if (atom == 0)
            {
                throw new Exception("Window class could not be registered");
            }
        }

        /// <summary>
        /// Kept in a field so the delegate behind the function pointer given to RegisterClassW is
        /// not garbage-collected.
        /// </summary>
        private readonly NativeMethods.WndProc _wndProc;

        private static IntPtr WindowProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
        {
            return NativeMethods.DefWindowProcW(hWnd, msg, wParam, lParam);
        }
    }
}
