using System;
using System.Windows;
using System.Windows.Interactivity;

using CSM.Common.Extensions;

namespace CSM.Controls.Behaviors
{
	/// <summary>
	/// The idea is to dispose dialog view model on closing. The right place to attach is XAML dialog, not in code.
	/// </summary>
	public class DisposeDataContextBehavior : Behavior<FrameworkElement>
	{
		private bool _loadedHooked;
		private Window _window;

		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.Loaded += OnLoaded;
			_loadedHooked = true;
		}

		protected override void OnDetaching()
		{
			if (AssociatedObject != null)
			{
				if (_loadedHooked)
					AssociatedObject.Loaded -= OnLoaded;
				if (_window != null)
					_window.Closed -= OnWindowClosed;
			}

			base.OnDetaching();
		}

		/// <summary>
		/// Attached in XAML, the behavior has no window until Loaded. An element not in a window
		/// throws here.
		/// </summary>
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			_window = Window.GetWindow(AssociatedObject);
			if (_window == null)
				throw new InvalidOperationException();

			AssociatedObject.Loaded -= OnLoaded;
			_loadedHooked = false;

			_window.Closed += OnWindowClosed;
		}

		/// <summary>
		/// Disposes the DataContext held when the window closes, then unhooks the handler so the
		/// closed window is no longer referenced.
		/// </summary>
		private void OnWindowClosed(object sender, EventArgs e)
		{
			AssociatedObject.DataContext.SafeDispose();
			_window.Closed -= OnWindowClosed;
			_window = null;
		}
	}
}
