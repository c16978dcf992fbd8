/*
 * Setting a window's attached int? level hooks its Activated event, and clearing the level unhooks
 * it. On each activation, the owner's other visible owned windows with a higher level or none are
 * taken, with none counting as int.MaxValue. Each is moved to the top in ascending level, with no
 * move, resize or activation, so the highest ends topmost.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using CSM.Common;

namespace CSM.Controls.Windows
{
    /// <summary>
    /// Keeps a window with a z-order level under the other windows of its owner that have a
    /// higher level or none (dialogs): when it is activated, those are raised above it again.
    /// </summary>
    public static class WindowZOrderManager
    {
        public static readonly DependencyProperty WindowZOrderProperty =
            DependencyProperty.RegisterAttached("WindowZOrder", typeof(int?), typeof(WindowZOrderManager),
                new FrameworkPropertyMetadata(null, OnWindowZOrderChanged));

        public static int? GetWindowZOrder(Window window)
        {
            return (int?)window.GetValue(WindowZOrderProperty);
        }

        public static void SetWindowZOrder(Window window, int level)
        {
            window.SetValue(WindowZOrderProperty, level);
        }

        private static void OnWindowZOrderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = (Window)d;
            // Removing the handler first keeps a change from one level to another from subscribing
            // it twice.
            window.Activated -= OnActivated;
            if (e.NewValue != null)
                window.Activated += OnActivated;
        }

        private static void OnActivated(object sender, EventArgs e)
        {
            var window = (Window)sender;
            var owner = window.Owner;
            // A window without an owner has no sibling windows to reorder.
            if (owner == null)
                return;

            var level = GetWindowZOrder(window);
            // Example: the active window has level 1, and its siblings have 2, none and 0. The
            // level 2 window is raised, then the one with no level, and the level 0 window stays
            // below.
            var above = owner.OwnedWindows.Cast<Window>()
                .Where(w => w != window && w.IsVisible && (GetWindowZOrder(w) ?? int.MaxValue) > level)
                .OrderBy(w => GetWindowZOrder(w) ?? int.MaxValue);

            // SetWindowPos with a null insert-after handle puts each window on top in turn, so a
            // later, higher one lands above an earlier one.
            foreach (var w in above)
            {
                var handle = new WindowInteropHelper(w).Handle;
                if (handle != IntPtr.Zero)
                    NativeMethods.SetWindowPos(handle, IntPtr.Zero, 0, 0, 0, 0, NativeMethods.SWP_NOMOVE | NativeMethods.SWP_NOSIZE | NativeMethods.SWP_NOACTIVATE);
            }
        }
    }
}
