/*
 * Implements the borderless overlay window that SceneControl creates, owns and positions over
 * itself. It is given a z-order level and told to ignore suggested sizes on DPI change, since
 * SceneControl sets its bounds. Once its HWND exists, the system menu style is removed. On the
 * first Loaded it copies the owner's input bindings, so the owner's shortcuts work while the
 * overlay has focus.
 */
namespace CSM.Controls.Scene
{
    using System;
    using System.Windows;
    using System.Windows.Interop;
    using CSM.Common;
    using CSM.Controls.Windows;

    public partial class SceneOverlayWindow : WindowEx
    {
        /// <summary>
        /// Makes the bindings copy happen only once if Loaded fires again.
        /// </summary>
        private bool _loaded;

        public SceneOverlayWindow()
        {
            InitializeComponent();

            if (DesignerHelper.IsDesignMode)
                return;

            WindowZOrderManager.SetWindowZOrder(this, 1);

            IgnoreDpiChangedSuggestedSize = true;

            Loaded += OnLoaded;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // Runs here because the HWND first exists at OnSourceInitialized.
            DisableSystemMenu();
        }
        
        private void DisableSystemMenu()
        {
            var handle = new WindowInteropHelper(this).Handle;
            var styles = NativeMethods.GetWindowLong(handle, NativeMethods.GWL_STYLE);
            // Only the WS_SYSMENU bit is cleared; every other style bit is written back unchanged.
            NativeMethods.SetWindowLong(handle, NativeMethods.GWL_STYLE, styles & ~(int)NativeMethods.WINDOWS_STYLE.WS_SYSMENU);
        }
        
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_loaded)
                return;
            
            // Copied once, so bindings added to the owner later are not picked up. Requires Owner
            // to be set before the window loads.
            foreach (var binding in Owner.InputBindings)
                InputBindings.Add((System.Windows.Input.InputBinding) binding);
                
            _loaded = true;
        }
    }
}
