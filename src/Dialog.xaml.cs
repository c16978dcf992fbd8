/*
 * A window that hosts a given content element, ties its lifetime to a DialogViewModel found in
 * DataContext and keeps the content within the owner's monitor. Loading calls Initialize on the
 * view model, closing can be vetoed by it, and closing calls Terminate and removes the handlers
 * added in the constructor and in OnSourceInitialized. The content's maximum size is captured once
 * at construction; MakeContentSizeFitDisplay clamps against it when the template is applied and
 * after display settings change. The dialog hides while its top-level owner window is minimized.
 */
using System;
using System.ComponentModel;
using System.Windows;
using CSM.Common.Extensions;
using CSM.Controls.Behaviors;
using CSM.Controls.Scene;
using CSM.Controls.Windows;
using Binding = System.Windows.Data.Binding;
using Microsoft.Win32;
using CSM.Common;

namespace CSM.Controls
{
	[TemplatePart( Name = "PART_ShadowBorder", Type = typeof( System.Windows.Controls.Border ) )]
	public partial class Dialog
	{
		private const uint MonitorDefaultToNearest = 2;

		/// <summary>
		/// Resolves any element to the window that hosts it, and skips a SceneOverlayWindow in
		/// favour of that window's own Owner. An owner that is not a Window must be a
		/// DependencyObject for the cast; null input, or an element outside any window, yields
		/// null.
		/// </summary>
		public static Window GetOwnerWindow( object owner )
		{
			if( owner == null )
			{
				return( null );
			}

			if( !( owner is Window ) )
			{
				owner = Window.GetWindow( (DependencyObject)owner );
			}

			if( owner is SceneOverlayWindow window )
			{
				return( window.Owner );
			}

			return( owner as Window );
		}

		private Dialog()
		{
			InitializeComponent();
			Loaded += OnLoaded;
		}

		public Dialog( Window owner, FrameworkElement content, object dataContext ) : this()
		{
			Owner = owner;

			if( owner != null )
			{
				// The dialog takes the owner's time zone through a binding, so dates and times
				// inside the dialog are shown the same way as in the owner.
				var binding = new Binding() { Source = owner, Path = new PropertyPath( DateTimePresentation.TimeZoneProperty ) };
				SetBinding( DateTimePresentation.TimeZoneProperty, binding );
			}

			Content = content;
			// These limits are captured before any clamping, so MakeContentSizeFitDisplay can keep
			// applying them after it has lowered the content's own MaxWidth and MaxHeight.
			_contentMaxWidth = content.MaxWidth;
			_contentMaxHeight = content.MaxHeight;
			DataContext = dataContext;
			SystemEvents.DisplaySettingsChanged += OnDisplaySettingsChanged;
		}

		public Dialog( object owner, FrameworkElement content, object dataContext ) :
			this( GetOwnerWindow( owner ), content, dataContext )
		{
		}

		public new bool ShowDialog()
		{
			base.ShowDialog();
			// A dialog closed without a result returns false instead of null.
			return( DialogResult.GetValueOrDefault() );
		}

		public new void Show()
		{
			base.Show();
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			MakeContentSizeFitDisplay();
		}

		protected override void OnSourceInitialized( EventArgs e )
		{
			base.OnSourceInitialized( e );
			var mainWindow = Owner;
			// The owner chain is walked up to the top-level window, because that window's minimize
			// state decides whether this dialog stays visible.
			while( mainWindow?.Owner != null)
				mainWindow = mainWindow.Owner;
			if( mainWindow != null )
			{
				mainWindow.StateChanged += OnMainWindowStateChanged;
				_mainWindow = mainWindow;
			}
		}

		protected override void OnClosing( CancelEventArgs e )
		{
			base.OnClosing( e );

			// Closing is cancelled only when a DialogViewModel reports that it cannot close and no
			// DialogResult has been set; setting DialogResult lets the close continue here.
			if( !( DataContext is DialogViewModel dialogViewModel ) )
			{
				return;
			}

			if( dialogViewModel.CanClose )
			{
				return;
			}

			if( DialogResult.HasValue )
			{
				return;
			}

			e.Cancel = true;
		}

		protected override void OnClosed( EventArgs e )
		{
			base.OnClosed( e );

			// These handlers are removed so that the static SystemEvents and the main window no
			// longer hold this dialog. The main window gets focus back before the view model is
			// terminated.
			SystemEvents.DisplaySettingsChanged -= OnDisplaySettingsChanged;
			if( _mainWindow != null )
			{
				_mainWindow.Focus();
				_mainWindow.StateChanged -= OnMainWindowStateChanged;
				_mainWindow = null;
			}

			if( DataContext is DialogViewModel dialogViewModel )
			{
				dialogViewModel.Terminate();
			}
		}

		private void OnMainWindowStateChanged( object sender, EventArgs e )
		{
			Visibility = _mainWindow.WindowState != WindowState.Minimized ? Visibility.Visible : Visibility.Hidden;
		}

		private void OnLoaded( object sender, RoutedEventArgs e )
		{
			if( DataContext is DialogViewModel dialogViewModel )
			{
				dialogViewModel.Initialize();
			}
		}

		/// <summary>
		/// Gives the distance between two coordinates in either order; for example, 100 and 1380
		/// give 1280.
		/// </summary>
		private static int GetLength( int p1, int p2 )
		{
			return Math.Max( p1, p2 ) - ( Math.Min( p1, p2 ) );
		}

		private double GetBorderWidth()
		{
			var border = this.FindChild<System.Windows.Controls.Border>( "PART_ShadowBorder" );
			if( border == null )
			{
				return 0.0;
			}

			var borderThickness = border.BorderThickness;
			var margin = border.Margin;
			var padding = border.Padding;

			return borderThickness.Left + borderThickness.Right + margin.Left + margin.Right + padding.Left + padding.Right;
		}

		private void MakeContentSizeFitDisplay()
		{
			if( Owner == null )
			{
				return;
			}

			// create a window handle
			var ownerHandle = new System.Windows.Interop.WindowInteropHelper( Owner ).EnsureHandle();
			// get hold of the window source ( mainly to get hold of the CompositionTarget later )
			var source = System.Windows.Interop.HwndSource.FromHwnd( ownerHandle );

			// if the source is null OR the source composition target is null - skip the rest
			if( source?.CompositionTarget == null )
				return;

			// get a handle to the monitor the window is on
			var monitorHandle = NativeMethods.MonitorFromWindow( ownerHandle, MonitorDefaultToNearest );
			// make a monitor info struct
			var info = new NativeMethods.MONITORINFO();
			// get the monitor info using the monitor handle
			NativeMethods.GetMonitorInfo( monitorHandle, info );

			// from the monitor info work area get the x-axis and y-axis lengths
			var width = Math.Max( GetLength( info.rcWork.left, info.rcWork.right ) * 0.9, 640.0 );
			// Like the width above, this takes ninety percent of the monitor work area in device
			// pixels, with a floor of 640 wide or 320 high. A 1920 by 1040 work area gives 1728 by
			// 936 before conversion.
			var height = Math.Max( GetLength( info.rcWork.top, info.rcWork.bottom ) * 0.9, 320.0 );
			// use the compositiontarget struct and the height and the width to make a point
			var maxPoint = source.CompositionTarget.TransformFromDevice.Transform( new System.Windows.Point( width, height ) );
			// After conversion to device-independent units, the limit is further capped by the
			// content's original maximum size, so this can only shrink the content.
			maxPoint = new System.Windows.Point( Math.Min( maxPoint.X, _contentMaxWidth ), Math.Min( maxPoint.Y, _contentMaxHeight ) );
			( (FrameworkElement)Content ).MaxWidth = maxPoint.X;
			( (FrameworkElement)Content ).MaxHeight = maxPoint.Y;
			// The window may be wider than the content by the shadow border's horizontal
			// thickness, margin and padding. This adds zero when the template has no
			// PART_ShadowBorder.
			MaxWidth = ( maxPoint.X + GetBorderWidth() );
		}

		private void OnDisplaySettingsChanged( object sender, EventArgs e )
		{
			// The resize is queued on the dialog's dispatcher so that MakeContentSizeFitDisplay
			// runs on the dialog's UI thread.
			Dispatcher.BeginInvoke( new Action( MakeContentSizeFitDisplay ) );
		}

		private readonly double _contentMaxWidth;
		private readonly double _contentMaxHeight;
		private Window _mainWindow;
	}
}
