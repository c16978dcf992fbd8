/*
 * Lets elements inside a window act as resize grips. At attach, direct logical children of the
 * associated object whose attached ResizeDirection is not None get cursor and mouse-down handlers.
 * A left press on one of them shows the matching resize cursor as an override and sends the window
 * a size system command, handing the resize to the system sizing loop. A hook on the window's
 * message procedure clears the override when that loop ends. While the window is maximized, the
 * grips do nothing.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Collections.Generic;
using System.Windows.Interop;
using CSM.Common;
using Ralsavel.Diagnostics;

namespace CSM.Controls.Behaviors
{
    public class ResizeWindowBehavior : Behavior<DependencyObject>
    {
        public static readonly DependencyProperty ResizeDirectionProperty =
            DependencyProperty.RegisterAttached("ResizeDirection", typeof(ResizeDirection), typeof(ResizeWindowBehavior),
                new UIPropertyMetadata(ResizeDirection.None));

        /// <summary>
        /// Elements that got handlers at attach, kept so that OnDetaching removes exactly those.
        /// </summary>
        private List<FrameworkElement> _children = new List<FrameworkElement>();

        private Target _target;

        public static ResizeDirection GetResizeDirection(DependencyObject obj)
        {
            return (ResizeDirection)obj.GetValue(ResizeDirectionProperty);
        }

        public static void SetResizeDirection(DependencyObject obj, ResizeDirection value)
        {
            obj.SetValue(ResizeDirectionProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // Only direct logical children are scanned, and each is treated as a FrameworkElement.
            // A ResizeDirection set on a deeper element, or on a child added after attach, is not
            // seen.
            var children = LogicalTreeHelper.GetChildren(AssociatedObject);
            foreach (FrameworkElement uiElement in children)
            {
                var resizeDirection = GetResizeDirection(uiElement);
                if (resizeDirection != ResizeDirection.None)
                {
                    uiElement.QueryCursor += OnResizeControlQueryCursor;
                    uiElement.MouseDown += OnResizeControlMouseDown;
                    _children.Add(uiElement);
                }
            }
        }

        protected override void OnDetaching()
        {
            foreach (var item in _children)
            {
                item.QueryCursor -= OnResizeControlQueryCursor;
                item.MouseDown -= OnResizeControlMouseDown;
            }

            _children.Clear();

            // A later attach makes a new target, so this one's hook is removed.
            _target?.RemoveHook(WindowProc);
            _target = null;

            base.OnDetaching();
        }

        /// <summary>
        /// Built on first use, from a cursor query or a press, not at attach. The associated object
        /// must be inside a Window by then, or Target throws.
        /// </summary>
        private Target TargetWindow
        {
            get
            {
                if (_target == null)
                {
                    _target = new Target(Window.GetWindow(AssociatedObject));
                    _target.AddHook(WindowProc);
                }

                return _target;
            }
        }

        private void OnResizeControlQueryCursor(object sender, QueryCursorEventArgs e)
        {
            if (TargetWindow.Maximized)
            {
                return;
            }

            var resizeDirection = GetResizeDirection((FrameworkElement)sender);
            e.Cursor = GetResizeDirectionCursor(resizeDirection);
        }

        private void OnResizeControlMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a left-button drag resizes, as on the window's own frame.
            if (e.ChangedButton != MouseButton.Left || TargetWindow.Maximized)
            {
                return;
            }

            var resizeDirection = GetResizeDirection((FrameworkElement)sender);
            Trace.Assert(resizeDirection != ResizeDirection.None);
            // The override keeps the resize cursor while the pointer leaves the grip during the
            // sizing loop; WindowProc clears it afterwards.
            Mouse.OverrideCursor = GetResizeDirectionCursor(resizeDirection);
            ResizeWindow(resizeDirection);
        }

        private static IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // WM_EXITSIZEMOVE arrives when the system move or size loop ends, however it ended.
            if (msg == NativeMethods.WM_EXITSIZEMOVE)
            {
                Mouse.OverrideCursor = null;
            }

            // Returning zero without setting handled lets every message continue to normal
            // processing.
            return IntPtr.Zero;
        }

        private void ResizeWindow(ResizeDirection direction)
        {
            // The ResizeDirection value is added to SC_SIZE, so its numeric values choose the edge
            // or corner that the system sizing loop drags.
            NativeMethods.SendMessage(TargetWindow.Handle, NativeMethods.WM_SYSCOMMAND,
                (IntPtr)(NativeMethods.SC_SIZE + (int)direction), IntPtr.Zero);
        }

        private Cursor GetResizeDirectionCursor(ResizeDirection direction)
        {
            // Opposite edges and opposite corners share a cursor; for example, TopLeft and
            // BottomRight both use the NW-SE diagonal. None and any other value fall through to
            // the default arrow after the assertion.
            switch (direction)
            {
                case ResizeDirection.Left:
                case ResizeDirection.Right:
                    return Cursors.SizeWE;

                case ResizeDirection.Top:
                case ResizeDirection.Bottom:
                    return Cursors.SizeNS;

                case ResizeDirection.TopLeft:
                case ResizeDirection.BottomRight:
                    return Cursors.SizeNWSE;

                case ResizeDirection.TopRight:
                case ResizeDirection.BottomLeft:
                    return Cursors.SizeNESW;

                default:
                    Trace.Assert(false);
                    return Cursors.Arrow;
            }
        }

        /// <summary>
        /// Wraps the window and the HwndSource for its handle, so the hook and the handle come from
        /// the same source and the maximized test reads the live window state.
        /// </summary>
        private class Target
        {
            private Window _window;

            private HwndSource _hwndSource;

            public Target(Window window)
            {
                if (window == null)
                {
                    throw new ArgumentException();
                }

                _window = window;

                _hwndSource = HwndSource.FromHwnd(new WindowInteropHelper(_window).Handle);
            }

            public IntPtr Handle => _hwndSource.Handle;

            public void AddHook(HwndSourceHook hook)
            {
                _hwndSource.AddHook(hook);
            }

            public void RemoveHook(HwndSourceHook hook)
            {
                _hwndSource.RemoveHook(hook);
            }

            public bool Maximized => _window.WindowState == WindowState.Maximized;
        }
    }
}
