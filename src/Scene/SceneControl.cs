/*
 * Hosts scene content in a separate overlay window, owned by the host window and moved to cover
 * this control's screen area in device pixels. The control's Content, DataContext, time zone and
 * viewport transformation are bound onto that overlay. Viewports inside the overlay report render
 * sources, which are registered with the templated PART_Render control using positions given as
 * fractions of this control's size. Loaded builds the overlay and subscribes to window, system and
 * layout events, and Unloaded undoes all of it. Each of those events ends in UpdateOverlayPosition
 * or UpdateChildrenVisibility.
 */
namespace CSM.Controls.Scene
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Threading;
    using CSM.Common;
    using CSM.Common.Extensions;
    using CSM.Controls.Behaviors;
    using CSM.Controls.Windows;
    using Microsoft.Win32;
    using Binding = System.Windows.Data.Binding;

    public class SceneControl : ContentControl
    {
        public static readonly DependencyProperty OverlayWindowProperty;

        static SceneControl()
        {
            OverlayWindowProperty = DependencyProperty.Register(
                nameof(OverlayWindow), 
                typeof(Window), 
                typeof(SceneControl), 
                new FrameworkPropertyMetadata(default(Window)));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SceneControl), 
                new FrameworkPropertyMetadata(typeof(SceneControl)));
        }

        public SceneControl()
        {
            // In the designer nothing is wired up, so the deferred invoker stays null and
            // Loaded/Unloaded are never handled.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // Display and user-preference changes go through this invoker (0.3 s delay,
            // ExtendTimeout set) rather than repositioning directly.
            _displaySettingsChangedDispatcherInvoker = new DeferredDispatcherInvoker(
                DispatcherPriority.Normal, TimeSpan.FromSeconds(0.3), OnDisplaySettingsChangedInvoked)
            {
                ExtendTimeout = true
            };

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        public Window OverlayWindow
        {
            get => (Window)GetValue(OverlayWindowProperty);
            set => SetValue(OverlayWindowProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // Must run before Loaded, because ShowChildren, HideChildren and the render-source
            // handlers use _render.
            _render = Template.GetByName<SceneRenderControl>("PART_Render", this);
        }

        private Window GetWindow()
        {
            // Throws when the control is not hosted in a Window, since the overlay needs an owner.
            var window = Window.GetWindow(this);
            if (window == null)
                throw new InvalidOperationException();

            return window;
        }

        /// <summary>
        /// Holds pending ShowChildren steps so HideChildren and OnUnloaded can cancel them before
        /// they run.
        /// </summary>
        private readonly DispatcherQueue _visibilityChangeDispatcherQueue = 
            new DispatcherQueue(DispatcherPriority.Render, null);

        /// <summary>
        /// Set only between OnLoaded and OnUnloaded; guards against double subscription and against
        /// use of _owner and _overlay while they are null.
        /// </summary>
        private bool _loaded;

        private Window _owner;
        private SceneRenderControl _render;
        private SceneOverlayWindow _overlay;
        /// <summary>
        /// Last position from GetPosition, kept so OnLayoutUpdated repositions only when the
        /// control actually moved.
        /// </summary>
        private Point? _lastPosition;

        private readonly CSM.Common.DeferredDispatcherInvoker _displaySettingsChangedDispatcherInvoker;

        private Point? GetPosition()
        {
            // Returns null while unloaded or without a composition target, and callers treat null
            // as "skip positioning".
            if (!_loaded)
                return default;

            var src = PresentationSource.FromVisual(this);
            if (src == null || src.CompositionTarget == null)
                return default;

            // PointToScreen gives device pixels, and TransformFromDevice turns them into
            // device-independent units, which UpdateOverlayPosition converts back.
            var position = PointToScreen(new Point(0, 0));
            var transform = src.CompositionTarget.TransformFromDevice;
            
            return transform.Transform(position);
        }

        private int Round(double value)
        {
            // Midpoints round away from zero: 2.5 gives 3 and -2.5 gives -3, where the default
            // banker's rounding would give 2 and -2.
            return (int)Math.Round(value, MidpointRounding.AwayFromZero);
        }
        private void UpdateOverlayPosition()
        {
            // Every guard below returns silently, because this runs from many events, some of them
            // before the overlay or window is ready.
            if (!_loaded)
                return;

            var window = Window.GetWindow(this);
            if (window == null)
                return;

            if (!window.IsLoaded)
                return;

            if (window.WindowState == WindowState.Minimized)
                return;

            // A second minimized check, on top of WindowState, through WindowHelper.
            if (WindowHelper.IsMinimized(window))
                return;

            if (!IsVisible)
                return;

            // Stored before the handle check, so OnLayoutUpdated still records the move even if
            // the overlay has no HWND yet.
            _lastPosition = GetPosition();
            if (!_lastPosition.HasValue)
                return;
            
            // Before its HWND exists the overlay cannot be moved, and OnOverlaySourceInitialized
            // calls this again once it does.
            if (new System.Windows.Interop.WindowInteropHelper(_overlay).Handle == IntPtr.Zero)
                return;

            var transform = this.GetTransformToDevice();

            var left = transform.Transform(_lastPosition.Value);

            // The size is transformed as a point, so ActualWidth and ActualHeight scale the same
            // way as the origin.
            var size = transform.Transform(new Point(ActualWidth, ActualHeight));
            var position = new System.Drawing.Rectangle(
                Round(left.X), Round(left.Y), 
                Round(size.X), Round(size.Y));

            _overlay.Move(position);
            // Arrangement is re-run at Background priority, after the pending higher-priority
            // dispatcher work.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(_overlay.InvalidateArrange));
        }
        
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again after a reload, and without this guard every handler would be
            // subscribed twice.
            if (_loaded)
                return;

            SystemEvents.DisplaySettingsChanged += OnDisplaySettingsChanged;
            SystemEvents.UserPreferenceChanged += OnUserPreferenceChanged;

            SizeChanged += OnSizeChanged;
            LayoutUpdated += OnLayoutUpdated;

            IsVisibleChanged += OnIsVisibleChanged;

            // Throws if the control is not in a Window; the overlay cannot exist without an owner.
            _owner = GetWindow();
            _owner.LocationChanged += OnWindowLocationChanged;
            _owner.SizeChanged += OnWindowSizeChanged;
            _owner.StateChanged += OnWindowStateChanged;
            _owner.DpiChanged += OnWindowDpiChanged;

            _overlay = new SceneOverlayWindow
            {
                Owner = _owner
            };
            // Viewports inside the overlay raise RenderSourceChangedEvent there, not in this
            // control's tree, so the handler sits on the overlay.
            _overlay.AddHandler(SceneViewPortControl.RenderSourceChangedEvent, 
                (RoutedEventHandler)OnSceneViewPortRenderSourceChanged);
            _overlay.SourceInitialized += OnOverlaySourceInitialized;
            _overlay.Closing += OnOverlayClosing;
            _overlay.DpiChanged += OnOverlayDpiChanged;

            _overlay.LayoutUpdated += OnOverlayLayoutUpdated;

            // The overlay is a separate window, so drag and key events are re-raised on this
            // control to reach its handlers and ancestors.
            _overlay.DragEnter += OnOverlayDragDropEvent;
            _overlay.DragOver += OnOverlayDragDropEvent;
            _overlay.Drop += OnOverlayDragDropEvent;
            
            _overlay.PreviewKeyDown += OnPreviewKeyDown;
            _overlay.PreviewKeyUp += OnPreviewKeyUp;

            // The overlay, not this control, shows the content: the control's Content,
            // DataContext, time zone and transformation all flow one way from this control to the
            // overlay.
            _overlay.SetBinding(ContentProperty, 
                new Binding
                {
                    Path = new PropertyPath(ContentProperty),
                    Source = this
                });
            _overlay.SetBinding(DataContextProperty, 
                new Binding(nameof(DataContext))
                {
                    Source = this
                });
            _overlay.SetBinding(DateTimePresentation.TimeZoneProperty, 
                new Binding
                {
                    Path = new PropertyPath(DateTimePresentation.TimeZoneProperty),
                    Source = this
                });
            
            _overlay.SetBinding(ViewPortsTransformation.TransformationProperty, 
                new Binding
                {
                    Path = new PropertyPath(ViewPortsTransformation.TransformationProperty),
                    Source = this
                });
            
            // Constructed only for its effect on the overlay; no reference is kept here.
            new SceneOverlayModalDialogHelper(_overlay);

            SetCurrentValue(OverlayWindowProperty, _overlay);

            // Set before the two calls below, because both do nothing while _loaded is false.
            _loaded = true;

            UpdateChildrenVisibility();
            UpdateOverlayPosition();
        }

        /// <summary>
        /// Maps each viewport with a render source to the entry registered with _render; a viewport
        /// has Unloaded and SizeChanged handlers exactly while it has an entry here.
        /// </summary>
        private readonly Dictionary<SceneViewPortControl, RenderSource>
            _renderSources = new Dictionary<SceneViewPortControl, RenderSource>();
        
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (!_loaded)
                return;
            
            SystemEvents.DisplaySettingsChanged -= OnDisplaySettingsChanged;
            SystemEvents.UserPreferenceChanged -= OnUserPreferenceChanged;
            
            // Pending deferred or queued calls are cancelled first, so they cannot run against the
            // null _overlay or _owner this leaves behind.
            _displaySettingsChangedDispatcherInvoker.CancelDeferredInvoke();
            _visibilityChangeDispatcherQueue.Cancel();
            
            SizeChanged -= OnSizeChanged;
            LayoutUpdated -= OnLayoutUpdated;

            IsVisibleChanged -= OnIsVisibleChanged;

            _owner.LocationChanged -= OnWindowLocationChanged;
            _owner.SizeChanged -= OnWindowSizeChanged;
            _owner.StateChanged -= OnWindowStateChanged;
            _owner.DpiChanged -= OnWindowDpiChanged;
            _owner = null;
            SetCurrentValue(OverlayWindowProperty, default(Window));

            _overlay.RemoveHandler(SceneViewPortControl.RenderSourceChangedEvent, 
                (RoutedEventHandler)OnSceneViewPortRenderSourceChanged);
            _overlay.SourceInitialized -= OnOverlaySourceInitialized;
            _overlay.Closing -= OnOverlayClosing;
            _overlay.DpiChanged -= OnOverlayDpiChanged;

            _overlay.LayoutUpdated -= OnOverlayLayoutUpdated;

            _overlay.DragEnter -= OnOverlayDragDropEvent;
            _overlay.DragOver -= OnOverlayDragDropEvent;
            _overlay.Drop -= OnOverlayDragDropEvent;

            _overlay.PreviewKeyDown -= OnPreviewKeyDown;
            _overlay.PreviewKeyUp -= OnPreviewKeyUp;
            
            // Bindings are cleared before Close, so the closed window no longer follows this
            // control's properties.
            BindingOperations.ClearBinding(_overlay, ContentProperty);
            BindingOperations.ClearBinding(_overlay, DataContextProperty);
            BindingOperations.ClearBinding(_overlay, DateTimePresentation.TimeZoneProperty);
            BindingOperations.ClearBinding(_overlay, ViewPortsTransformation.TransformationProperty);

            // _owner is already null, so OnOverlayClosing is unsubscribed just above; otherwise it
            // would dereference null here.
            _overlay.Close();
            _overlay = null;

            _loaded = false;
        }

        private void OnDisplaySettingsChanged(object sender, EventArgs e)
        {
            _displaySettingsChangedDispatcherInvoker.BeginDeferredInvoke();
        }
        private void OnUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            _displaySettingsChangedDispatcherInvoker.BeginDeferredInvoke();
        }
        private void OnDisplaySettingsChangedInvoked()
        {
            UpdateOverlayPosition();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateOverlayPosition();
        }

        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            // LayoutUpdated fires often; the overlay moves only when the screen position differs
            // from _lastPosition, such as after scrolling inside an unmoved window.
            var position = GetPosition();
            if (!position.HasValue)
                return;

            if (!_lastPosition.HasValue ||
                _lastPosition.Value != position.Value)
            {
                UpdateOverlayPosition();
            }
        }

        private void OnWindowLocationChanged(object sender, EventArgs e)
        {
            UpdateOverlayPosition();
        }

        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateOverlayPosition();
        }

        private void OnWindowStateChanged(object sender, EventArgs e)
        {
            // A hidden overlay, as after restoring from minimized, gets its visibility recomputed.
            // A visible one is only repositioned, and UpdateOverlayPosition returns early when the
            // window is now minimized.
            if (_overlay.Visibility != Visibility.Visible)
            {
                UpdateChildrenVisibility();
                return;
            }
            
            UpdateOverlayPosition();
        }

        private void OnWindowDpiChanged(object sender, DpiChangedEventArgs e)
        {
            UpdateOverlayPosition();
        }

        private void OnOverlaySourceInitialized(object sender, EventArgs e)
        {
            UpdateOverlayPosition();
        }

        private void OnOverlayClosing(object sender, CancelEventArgs e)
        {
            // Closing the overlay closes the owner instead. If the owner's own Closing cancels, so
            // that it is still visible, the overlay's close is cancelled too. When the owner is
            // already hidden the overlay closes normally.
            if (_owner.IsVisible)
            {
                _owner.Close();
                if (_owner.IsVisible)
                    e.Cancel = true;
            }
        }

        private void OnOverlayDpiChanged(object sender, DpiChangedEventArgs e)
        {
            UpdateOverlayPosition();
        }
        
        private void OnOverlayLayoutUpdated(object sender, EventArgs e)
        {
            // The overlay's layout moves viewports without changing their size, so every
            // registered position is recomputed here.
            foreach(var entry in _renderSources)
            {
                entry.Value.Position = GetViewPortPosition(entry.Key);
            }
        }

        private void OnOverlayDragDropEvent(object sender, DragEventArgs e)
        {
            RaiseEvent(e);
        }
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            RaiseEvent(e);
        }
        private void OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            RaiseEvent(e);
        }

        private void OnSceneViewPortRenderSourceChanged(object sender, RoutedEventArgs e)
        {
            // The handler is attached only to the overlay.
            Ralsavel.Diagnostics.Trace.Assert(sender == _overlay);
            
            OnSceneViewPortRenderSourceChanged(
                (SceneViewPortControl)e.OriginalSource, 
                ((RenderSourceChangedRoutedEventArgs)e).RenderSource);
            
            // Marked handled so the event stops at the overlay once its render source is
            // registered.
            e.Handled = true;
        }
        private Rect GetViewPortPosition(SceneViewPortControl control)
        {
            // The overlay covers this control, so this control's size is the reference for the
            // fractions.
            var width = ActualWidth;
            var height = ActualHeight;

            // A zero-sized control gives Rect.Empty instead of dividing by zero.
            if (width < 1e-6 || height < 1e-6)
                return Rect.Empty;
                
            var location = control.TranslatePoint(new Point(0.0, 0.0), _overlay);
            var position = new Rect(location, new Size(control.ActualWidth, control.ActualHeight));
            // Example: with this control at 800x600 and a viewport at (200,150) sized 400x300, the
            // result is (0.25, 0.25, 0.5, 0.5).
            position.X /= width;
            position.Y /= height;
            position.Width /= width;
            position.Height /= height;

            return position;
        }
        private void OnSceneViewPortRenderSourceChanged(
            SceneViewPortControl sender, 
            ViewPortRendering.ViewPortSource source)
        {
            var oldRenderSource = _renderSources.TryGetOrNull(sender);
            
            var currentSource = oldRenderSource?.Source;
            // Equal sources (including null to null) are a no-op; otherwise any old entry is torn
            // down before a new one is created.
            if (source == currentSource)
                return;

            if (oldRenderSource != null)
                _render.RemoveRenderSource(oldRenderSource);
            
            // Handlers exist only while an entry exists, so they are removed only when Remove
            // finds one.
            if (_renderSources.Remove(sender))
            {
                sender.Unloaded -= OnSceneViewPortUnloaded;
                sender.SizeChanged -= OnSceneViewPortSizeChanged;
            }

            // A null source leaves the viewport unregistered and unsubscribed.
            if (source == null)
                return;

            var renderSource = new RenderSource(source, GetViewPortPosition(sender));
            _renderSources[sender] = renderSource;
            _render.AddRenderSource(renderSource);
            
            sender.Unloaded += OnSceneViewPortUnloaded;
            sender.SizeChanged += OnSceneViewPortSizeChanged;
        }
        private void OnSceneViewPortUnloaded(object sender, RoutedEventArgs e)
        {
            var viewPort = (SceneViewPortControl)sender;
            // Unsubscribed first so the viewport holds no handlers into this control, even if the
            // entry is missing.
            viewPort.Unloaded -= OnSceneViewPortUnloaded;
            viewPort.SizeChanged -= OnSceneViewPortSizeChanged;

            var renderSource = _renderSources.TryGetOrNull(viewPort);
            if (renderSource == null)
            {
                // A subscribed viewport must always have an entry, so reaching this breaks that
                // invariant.
                Ralsavel.Diagnostics.Trace.Assert(false);
                return;
            }
            
            _render.RemoveRenderSource(renderSource);
            _renderSources.Remove(viewPort);
        }

        private void OnSceneViewPortSizeChanged(object sender, RoutedEventArgs e)
        {
            var viewPort = (SceneViewPortControl)sender;

            var renderSource = _renderSources.TryGetOrNull(viewPort);
            if (renderSource == null)
                return;
            
            renderSource.Position = GetViewPortPosition(viewPort);
        }

        private void ShowChildren()
        {
            // Pending steps are dropped so one show sequence runs at a time.
            _visibilityChangeDispatcherQueue.Cancel();
            _visibilityChangeDispatcherQueue.QueueInvoke(() =>
            {
                // The first step shows and positions the overlay and updates the renderer. The
                // render control is shown only in the second, separately queued step.
                _overlay.Visibility = Visibility.Visible;
                
                UpdateOverlayPosition();
                _render.Update();
            });
            _visibilityChangeDispatcherQueue.QueueInvoke(() =>
            {
                _render.Visibility = Visibility.Visible;
            });
        }

        private void HideChildren()
        {
            // Cancelling prevents a queued show step from undoing this hide.
            _visibilityChangeDispatcherQueue.Cancel();

            _render.Visibility = Visibility.Hidden;
            _overlay.Hide();
        }

        private void UpdateChildrenVisibility()
        {
            // Needs _owner, so it is only called while loaded; children show only when the control
            // is visible and the owner is not minimized.
            if (IsVisible && _owner.WindowState != WindowState.Minimized)
            {
                ShowChildren();
                return;
            }

            HideChildren();
        }
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Ignores visibility changes while _owner and _overlay are unset.
            if (!_loaded)
                return;
            
            UpdateChildrenVisibility();
        }
    }
}
