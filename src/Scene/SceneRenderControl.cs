/*
 * Hosts a native child window in WPF and drives a video viewport renderer that draws into it. The
 * ViewPortSourceFactory property creates the renderer, which is built once the window handle
 * exists and is torn down on unload or when the factory changes. The other dependency properties
 * are pushed to the renderer when they change, and again whenever a new renderer is created.
 * Render sources are registered under small integer ids, and size or source changes only set dirty
 * flags; the per-frame CompositionTarget.Rendering handler, hooked only while loaded, pushes them
 * to the renderer. Until the control is loaded, the window's background erase is painted with a
 * cached GDI brush in BackgroundColor.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using CSM.Controls.Behaviors;
using CSM.Common;
using CSM.Common.Extensions;
using Ralsavel.Diagnostics;
using Clt;
using ViewPortRendering;

namespace CSM.Controls.Scene
{
    public class SceneRenderControl : HwndHost
    {
        /// <summary>
        /// Null until CreateRenderEx succeeds. The setters that forward property values skip the
        /// call while it is null, so values set earlier reach the renderer only through
        /// CreateRenderEx.
        /// </summary>
        private VideoClient.ViewPortWindowRender _render;
        /// <summary>
        /// True between a handled Loaded and the next Unloaded. It switches WndProc from
        /// erase-painting to letting the renderer draw, and keeps OnLoaded from hooking Rendering
        /// twice.
        /// </summary>
        private bool _loaded;
        /// <summary>
        /// Set on every size change and cleared by OnCompositionTargetRendering once a renderer
        /// exists.
        /// </summary>
        private bool _sizeDirty;
        /// <summary>
        /// Set by InvalidateSources and cleared by OnCompositionTargetRendering once a renderer
        /// exists.
        /// </summary>
        private bool _sourcesDirty;
        /// <summary>
        /// GDI brush made lazily by GetNativeBackgroundBrush; zero means none. It is deleted when
        /// the background colour changes or the window is destroyed.
        /// </summary>
        private IntPtr _nativeBackgroundBrush;
        /// <summary>
        /// Shared by all instances and created on first use in GetWindowClassName.
        /// </summary>
        private static NativeWindowClass _windowClass;
        /// <summary>
        /// Keys are the viewport ids passed to the renderer; AddRenderSource reuses the lowest free
        /// id.
        /// </summary>
        private readonly Dictionary<int, IRenderSource> _sourceDictionary = new Dictionary<int, IRenderSource>();

        public static readonly DependencyProperty BackgroundColorProperty =
            DependencyProperty.Register("BackgroundColor",
            typeof(Color), typeof(SceneRenderControl), new FrameworkPropertyMetadata(Colors.Black, OnBackgroundColorChanged));
        
        public static readonly DependencyProperty ViewPortSourceFactoryProperty =
            DependencyProperty.Register("ViewPortSourceFactory",
            typeof(ViewPortSourceFactory), typeof(SceneRenderControl), new FrameworkPropertyMetadata(null, OnViewPortSourceFactoryChanged));

        public static readonly DependencyProperty TimeZoneProperty =
            DateTimePresentation.TimeZoneProperty.AddOwner(typeof(SceneRenderControl), new FrameworkPropertyMetadata(OnTimeZoneChanged));

        public static readonly DependencyProperty ViewPortsTransformationProperty =
            CSM.Controls.ViewPortsTransformation.TransformationProperty.AddOwner(typeof(SceneRenderControl), new FrameworkPropertyMetadata(OnViewPortsTransformationChanged));

        public static readonly DependencyProperty VcaDrawingSettingsProperty =
            DependencyProperty.Register("VcaDrawingSettings",
            typeof(VideoClient.VcaDrawingSettings), typeof(SceneRenderControl), new FrameworkPropertyMetadata(null, OnVcaDrawingSettingsChanged));

        public static readonly DependencyProperty MaxFrameRateProperty =
            DependencyProperty.Register("MaxFrameRate",
            typeof(uint), typeof(SceneRenderControl), new FrameworkPropertyMetadata((uint)30, OnMaxFrameRateChanged));

        public static readonly DependencyProperty IsAntiAliasingEnabledProperty =
            DependencyProperty.Register("IsAntiAliasingEnabled",
            typeof(bool), typeof(SceneRenderControl), new FrameworkPropertyMetadata(false, OnIsAntiAliasingEnabledChanged));

        public Color BackgroundColor
        {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        public ViewPortSourceFactory ViewPortSourceFactory
        {
            get { return (ViewPortSourceFactory)GetValue(ViewPortSourceFactoryProperty); }
            set { SetValue(ViewPortSourceFactoryProperty, value); }
        }

        public ITimeZone TimeZone
        {
            get { return (ITimeZone)GetValue(TimeZoneProperty); }
            set { SetValue(TimeZoneProperty, value); }
        }

        public Rect ViewPortsTransformation
        {
            get { return (Rect)GetValue(ViewPortsTransformationProperty); }
            set { SetValue(ViewPortsTransformationProperty, value); }
        }

        public VideoClient.VcaDrawingSettings VcaDrawingSettings
        {
            get { return (VideoClient.VcaDrawingSettings)GetValue(VcaDrawingSettingsProperty); }
            set { SetValue(VcaDrawingSettingsProperty, value); }
        }

        public uint MaxFrameRate
        {
            get { return (uint)GetValue(MaxFrameRateProperty); }
            set { SetValue(MaxFrameRateProperty, value); }
        }

        public bool IsAntiAliasingEnabled
        {
            get { return (bool)GetValue(IsAntiAliasingEnabledProperty); }
            set { SetValue(IsAntiAliasingEnabledProperty, value); }
        }

        public SceneRenderControl()
        {
            SnapsToDevicePixels = true;
            Focusable = false;

            // No lifecycle handlers are attached in design mode, so Loaded never creates a
            // renderer there.
            if (DesignerHelper.IsDesignMode)
            {
                return;
            }

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            SizeChanged += OnSizeChanged;
            IsVisibleChanged += OnIsVisibleChanged;
            DpiChanged += OnDpiChanged;
        }

        /// <summary>
        /// Registers a source under the lowest unused id and listens for its position changes; the
        /// renderer sees it on the next Rendering frame. A null source throws
        /// ArgumentNullException, and a source already registered throws ArgumentException.
        /// </summary>
        public void AddRenderSource(IRenderSource source)
        {
            if (source == null)
            {
                throw new ArgumentNullException();
            }

            if (_sourceDictionary.ContainsValue(source))
            {
                throw new ArgumentException();
            }

            // Example: with ids 0, 1 and 3 taken, the loop stops at 2, so ids freed by
            // RemoveRenderSource are reused.
            var index = 0;
            while (_sourceDictionary.ContainsKey(index))
            {
                index++;
            }

            _sourceDictionary[index] = source;
            
            source.PositionChanged += OnSourcePositionChanged;

            InvalidateSources();
        }

        /// <summary>
        /// Unsubscribes and removes the entry holding this exact source, then marks sources dirty;
        /// a source that is not registered throws ArgumentException.
        /// </summary>
        public void RemoveRenderSource(IRenderSource source)
        {
            foreach (var kvp in _sourceDictionary)
            {
                if (kvp.Value == source)
                {
                    source.PositionChanged -= OnSourcePositionChanged;
                    _sourceDictionary.Remove(kvp.Key);

                    InvalidateSources();
                    // Returning straight after Remove keeps the enumerator from advancing over a
                    // modified dictionary, which would throw.
                    return;
                }
            }

            throw new ArgumentException();
        }

        /// <summary>
        /// Forces a resize and redraw right away instead of waiting for the next frame; does
        /// nothing without a renderer.
        /// </summary>
        public void Update()
        {
            if (_render == null)
            {
                return;
            }

            UpdateSceneSize();
            _render.Redraw();
        }

        /// <summary>
        /// Creates the child window with zero size at the origin. HwndHost positions and sizes it
        /// during layout, so the renderer's size comes from UpdateSceneSize, not from here.
        /// </summary>
        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            var hwnd = NativeMethods.CreateWindowEx(
                0, GetWindowClassName(), "",
                NativeMethods.WS_CHILD | NativeMethods.WS_VISIBLE,
                0, 0,
                0, 0,
                hwndParent.Handle,
                (IntPtr)2,
                IntPtr.Zero, 0);

            return new HandleRef(this, hwnd);
        }

        /// <summary>
        /// Also frees the background brush, since the window that painted with it is gone.
        /// </summary>
        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            NativeMethods.DestroyWindow(Handle);
            ReleaseNativeBackgroundBrush();
        }

        /// <summary>
        /// The base handler gets first chance, and any message it handles is returned untouched.
        /// </summary>
        protected override IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            var res = base.WndProc(hwnd, msg, wParam, lParam, ref handled);
            if (handled)
            {
                return res;
            }

            handled = false;
            res = IntPtr.Zero;

            // Once loaded, painting belongs to the renderer. WM_PAINT validates the window with
            // BeginPaint and EndPaint so Windows stops resending it, then asks the renderer to
            // redraw. WM_ERASEBKGND is swallowed so nothing is filled over the video.
            if (_loaded)
            {
                switch (msg)
                {
                    case NativeMethods.WM_PAINT:
                        {
                            NativeMethods.PAINTSTRUCT ps;
                            NativeMethods.BeginPaint(hwnd, out ps);

                            NativeMethods.EndPaint(hwnd, ref ps);

                            if (_render != null)
                            {
                                _render.Redraw();
                            }

                            handled = true;
                            break;
                        }

                    case NativeMethods.WM_ERASEBKGND:
                        handled = true;
                        break;
                }
                return res;
            }

            // Before loading, nothing draws the window, so the erase fills it with the cached
            // background-colour brush, on the device context the message carries in wParam.
            if (msg == NativeMethods.WM_ERASEBKGND)
            {
                NativeMethods.RECT rect;
                NativeMethods.GetClientRect(hwnd, out rect);

                NativeMethods.FillRect(wParam, ref rect, GetNativeBackgroundBrush());

                // Nonzero tells Windows the background was erased.
                res = (IntPtr)1;
                handled = true;
            }

            return res;
        }

        /// <summary>
        /// Only marks the flag; UpdateViewPorts runs from the next Rendering frame.
        /// </summary>
        private void InvalidateSources()
        {
            _sourcesDirty = true;
            InvalidateVisual();
        }

        /// <summary>
        /// Logs and rethrows any failure, including a missing factory, so the caller sees the
        /// original exception.
        /// </summary>
        private VideoClient.ViewPortWindowRender CreateRender()
        {
            try
            {
                var factory = ViewPortSourceFactory;
                if (factory == null)
                {
                    throw new InvalidOperationException();
                }

                return factory.CreateViewPortWindowRender();
            }
            catch (Exception error)
            {
                Trace.Write("Couldn't create ViewPortWindowRender: {0}", error.ToString());
                throw;
            }
        }

        /// <summary>
        /// Callers must clear _render first, or this throws. Without a window handle it returns
        /// with no renderer, and OnLoaded or a later factory change can try again. Property values
        /// are pushed before Initialize receives the handle, then time zone, screen config, size
        /// and viewports follow, so a new renderer starts in step with the control's current state.
        /// </summary>
        private void CreateRenderEx()
        {
            if (_render != null)
            {
                throw new InvalidOperationException();
            }

            if (Handle == IntPtr.Zero)
            {
                return;
            }

            _render = CreateRender();
            UpdateRenderBackgroundColor(BackgroundColor);
            UpdateRenderScaleFactor();
            UpdateRenderVcaDrawingSettings();
            UpdateRenderMaxFrameRate(MaxFrameRate);
            UpdateRenderAntiAliasing(IsAntiAliasingEnabled);

            _render.Initialize(Handle);
            _render.SetTimeZone(TimeZone);
            // The second argument is true whenever ViewPortsTransformation is a non-empty rect;
            // OnViewPortsTransformationChanged sends the same call on later changes.
            _render.SetScreenConfig(1, !ViewPortsTransformation.IsEmpty);

            UpdateSceneSize();
            UpdateViewPorts();
        }

        /// <summary>
        /// Guarded by _loaded because Loaded can fire more than once. It builds the renderer only
        /// if none exists and a factory is set.
        /// </summary>
        private void OnLoaded(object sender, EventArgs e)
        {
            if (_loaded)
            {
                return;
            }

            if (_render == null && ViewPortSourceFactory != null)
            {
                CreateRenderEx();
            }

            CompositionTarget.Rendering += OnCompositionTargetRendering;

            _loaded = true;
        }

        /// <summary>
        /// The renderer is disposed on every Unloaded, even when _loaded is already false; a later
        /// Loaded builds a new one if a factory is set.
        /// </summary>
        private void OnUnloaded(object sender, EventArgs e)
        {
            _render.SafeDispose();
            _render = null;

            if (!_loaded)
            {
                return;
            }

            CompositionTarget.Rendering -= OnCompositionTargetRendering;

            _loaded = false;
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            _sizeDirty = true;
            InvalidateVisual();
        }

        /// <summary>
        /// Calls PauseAll with true while the control is hidden and with false when it is shown
        /// again.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_render != null)
            {
                _render.PauseAll(!IsVisible);
            }
        }

        /// <summary>
        /// Converts the control's size from device-independent units to device pixels with the
        /// window's transform. For example, 200 by 100 at 150% scaling becomes 300 by 150, with
        /// fractions truncated. Skips when the control is not yet in a presentation source.
        /// </summary>
        private void UpdateSceneSize()
        {
            if (_render == null)
            {
                return;
            }

            var source = PresentationSource.FromVisual(this);
            if (source?.CompositionTarget == null)
            {
                return;
            }

            var m = source.CompositionTarget.TransformToDevice;
            var p = m.Transform(new Point(ActualWidth, ActualHeight));
            _render.Resize((int)p.X, (int)p.Y);
        }

        /// <summary>
        /// Rebuilds the full viewport and source sets from the dictionary on each call, using the
        /// dictionary keys as ids, and sends both to the renderer together.
        /// </summary>
        private void UpdateViewPorts()
        {
            if (_render == null)
            {
                return;
            }

            var viewports = new VideoClient.ViewPorts();
            var viewportSources = new VideoClient.ViewPortSources();
            foreach (var kvp in _sourceDictionary)
            {
                var id = kvp.Key;
                var source = kvp.Value;

                viewports.Add(id, new VideoClient.ViewPort(source.Position));
                viewportSources.Add(id, source.Source);
            }

            _render.UpdateViewPorts(viewports, viewportSources);
        }

        /// <summary>
        /// Runs once per WPF frame while loaded. Returning early without a renderer leaves the
        /// dirty flags set, so pending changes are applied as soon as one exists.
        /// </summary>
        private void OnCompositionTargetRendering(object sender, EventArgs e)
        {
            if (_render == null)
            {
                return;
            }

            if (_sizeDirty)
            {
                 UpdateSceneSize();
            }

            _sizeDirty = false;

            if (_sourcesDirty)
            {
                UpdateViewPorts();
            }

            _sourcesDirty = false;
        }

        private void OnSourcePositionChanged(object sender, EventArgs e)
        {
            InvalidateSources();
        }

        /// <summary>
        /// Any existing renderer is disposed first because CreateRenderEx refuses to replace one; a
        /// null factory leaves the control without a renderer.
        /// </summary>
        private void OnViewPortSourceFactoryChanged(DependencyPropertyChangedEventArgs e)
        {
            _render.SafeDispose();
            _render = null;

            if (e.NewValue == null)
            {
                return;
            }

            CreateRenderEx();
        }

        private static void OnViewPortSourceFactoryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (SceneRenderControl)d;
            instance.OnViewPortSourceFactoryChanged(e);
        }

        private static void OnBackgroundColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (SceneRenderControl)d;
            var color = (Color)e.NewValue;

            instance.UpdateRenderBackgroundColor(color);
        }

        private void OnTimeZoneChanged(ITimeZone zone)
        {
            if (_render != null)
            {
                _render.SetTimeZone(zone);
            }
        }

        private static void OnTimeZoneChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (SceneRenderControl)d;
            instance.OnTimeZoneChanged((ITimeZone)e.NewValue);
        }

        private void OnViewPortsTransformationChanged(Rect transformation)
        {
            if (_render != null)
            {
                _render.SetScreenConfig(1, !transformation.IsEmpty);
            }
        }

        private static void OnViewPortsTransformationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (SceneRenderControl)d;
            instance.OnViewPortsTransformationChanged((Rect)e.NewValue);
        }

        /// <summary>
        /// A null settings value is not forwarded, so the renderer keeps whatever it was last
        /// given.
        /// </summary>
        private void UpdateRenderVcaDrawingSettings()
        {
            var settings = VcaDrawingSettings;
            if (settings == null)
            {
                return;
            }

            if (_render == null)
            {
                return;
            }

            _render.SetVcaDrawingSettings(settings);
        }

        private static void OnVcaDrawingSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (SceneRenderControl)d;
            instance.UpdateRenderVcaDrawingSettings();
        }

        private static void OnMaxFrameRateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (SceneRenderControl)d;
            instance.UpdateRenderMaxFrameRate((uint)e.NewValue);
        }

        private static void OnIsAntiAliasingEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (SceneRenderControl)d;
            instance.UpdateRenderAntiAliasing((bool)e.NewValue);
        }

        private void UpdateRenderMaxFrameRate(uint maxFrameRate)
        {
            if (_render != null)
            {
                _render.SetMaxFrameRate(maxFrameRate);
            }            
        }

        /// <summary>
        /// True maps to High smoothing and false maps to Low.
        /// </summary>
        private void UpdateRenderAntiAliasing(bool enabled)
        {
            _render?.SetSmoothing(enabled ? VideoClient.ImageRenderingSmoothingFlags.High : VideoClient.ImageRenderingSmoothingFlags.Low);
        }

        /// <summary>
        /// The brush is dropped first, even without a renderer, so the next pre-load erase
        /// recreates it in the new colour.
        /// </summary>
        private void UpdateRenderBackgroundColor(Color color)
        {
            ReleaseNativeBackgroundBrush();

            if (_render == null)
            {
                return;
            }

            _render.SetBackgroundColor(color);
        }

        /// <summary>
        /// Design mode uses the standard "static" window class. Otherwise one class is registered
        /// on the first call and reused by every instance.
        /// </summary>
        private static string GetWindowClassName()
        {
            if (DesignerHelper.IsDesignMode)
            {
                return "static";
            }

            if (_windowClass == null)
            {
                _windowClass = new NativeWindowClass("VmsSceneRender");
            }

            return _windowClass.Name;
        }

        /// <summary>
        /// Example: BackgroundColor with R=255, G=128 and B=0 gives 0x000080FF.
        /// </summary>
        private IntPtr GetNativeBackgroundBrush()
        {
            if (_nativeBackgroundBrush == IntPtr.Zero)
            {
                var background = BackgroundColor;

                // A COLORREF is 0x00BBGGRR.
                var color = ((uint)(background.B) << 16) + ((uint)(background.G) << 8) + ((uint)(background.R));
                _nativeBackgroundBrush = NativeMethods.CreateSolidBrush(color);
            }

            return _nativeBackgroundBrush;
        }

        private void ReleaseNativeBackgroundBrush()
        {
            if (_nativeBackgroundBrush == IntPtr.Zero)
            {
                return;
            }

            NativeMethods.DeleteObject(_nativeBackgroundBrush);
            _nativeBackgroundBrush = IntPtr.Zero;
        }

        /// <summary>
        /// Passes the window's horizontal and vertical DIP-to-pixel scales, M11 and M22; both are
        /// 1.5 at 150% scaling.
        /// </summary>
        private void UpdateRenderScaleFactor()
        {
            if (_render == null)
            {
                return;
            }

            var source = PresentationSource.FromVisual(this);
            if (source?.CompositionTarget == null)
            {
                return;
            }

            var m = source.CompositionTarget.TransformToDevice;
            _render.SetScaleFactor(m.M11, m.M22);
        }

        /// <summary>
        /// A DPI change alters both the scale factor and the pixel size, so both are recomputed.
        /// </summary>
        private void OnDpiChanged(object sender, DpiChangedEventArgs e)
        {
            UpdateRenderScaleFactor();
            UpdateSceneSize();
        }
    }
}
