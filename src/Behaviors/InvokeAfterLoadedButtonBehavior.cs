/*
 * Presses its button automatically. On the button's first Loaded event it unhooks itself and
 * queues an Invoke of the button on the dispatcher at Input priority.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Threading;

using CSM.Controls.Extensions;

namespace CSM.Controls.Behaviors
{
	/// <summary>
	/// Invokes button after the button associated object is loaded. Useful for 'ok' button of message boxes.
	/// </summary>
	public class InvokeAfterLoadedButtonBehavior : Behavior<Button>
	{
		#region Fields

		/// <summary>
		/// True while the Loaded handler is hooked, so the removal in Unsubscribe runs at most
		/// once, whether it is reached from Loaded or from detaching.
		/// </summary>
		private bool _subscribed;

		#endregion

		#region Methods

		#region Behavior<Button> overrides

		protected override void OnAttached()
		{
			base.OnAttached();

			AssociatedObject.Loaded += OnAssociatedObjectLoaded;
			_subscribed = true;
		}

		protected override void OnDetaching()
		{
			Unsubscribe();

			base.OnDetaching();
		}

		#endregion

		#region private methods

		private void Unsubscribe()
		{
			if (!_subscribed)
				return;

			AssociatedObject.Loaded -= OnAssociatedObjectLoaded;
			_subscribed = false;
		}

		private void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e)
		{
			Unsubscribe();

			// Queueing at Input priority lets pending higher-priority dispatcher work, such as
			// layout and rendering, run before the simulated click.
			AssociatedObject.Dispatcher.BeginInvoke(DispatcherPriority.Input, new System.Func<bool>(() => AssociatedObject.Invoke()));
		}

		#endregion

		#endregion
	}
}
