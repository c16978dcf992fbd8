using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace CSM.Controls.Behaviors
{
	/// <summary>
	/// Sets IsMouseClickedRecently property to True for a Timeout of seconds and to False afterwards.
	/// </summary>
	public class MouseClickedRecentlyBehavior : Behavior<FrameworkElement>
	{
		/// <summary>
		/// Each instance has its own timer. It runs on the UI dispatcher, so the tick can set the
		/// property without marshalling.
		/// </summary>
		private readonly DispatcherTimer _timer = new DispatcherTimer();

		public static readonly DependencyProperty IsMouseClickedRecentlyProperty =
			DependencyProperty.RegisterAttached("IsMouseClickedRecently",
			                                    typeof (bool),
			                                    typeof (MouseClickedRecentlyBehavior),
			                                    new UIPropertyMetadata(false));

		public static bool GetIsMouseClickedRecently(DependencyObject d)
		{
			return (bool)d.GetValue(IsMouseClickedRecentlyProperty);
		}

		public static void SetIsMouseClickedRecently(DependencyObject d, bool value)
		{
			d.SetValue(IsMouseClickedRecentlyProperty, value);
		}

		/// <summary>
		/// Default window is 2 seconds; Timeout is read on each click, so a change applies from the
		/// next click.
		/// </summary>
		public MouseClickedRecentlyBehavior()
		{
			Timeout = 2.0;
			_timer.Tick += OnTimerTick;
		}

		/// <summary>
		/// Specifies the timeout for IsMouseClickedRecently to be set to False.
		/// </summary>
		public double Timeout { get; set; }

		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.PreviewMouseDown += OnPreviewMouseDown;
		}

		protected override void OnDetaching()
		{
			// A pending tick would find no element, so the window is ended here.
			if (_timer.IsEnabled)
				OnTimerTick(_timer, EventArgs.Empty);
			AssociatedObject.PreviewMouseDown -= OnPreviewMouseDown;
			base.OnDetaching();
		}

		/// <summary>
		/// Each click restarts the full window. For example, clicks at 0 s and 1.5 s with Timeout 2
		/// keep the flag true until 3.5 s.
		/// </summary>
		private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			// SetCurrentValue keeps any binding on the property rather than replacing it with a
			// local value.
			AssociatedObject.SetCurrentValue(IsMouseClickedRecentlyProperty, true);

			_timer.Stop();
			_timer.Interval = TimeSpan.FromSeconds(Timeout);
			_timer.Start();
		}

		private void OnTimerTick(object sender, EventArgs e)
		{
			AssociatedObject.SetCurrentValue(IsMouseClickedRecentlyProperty, false);
			_timer.Stop();
		}
	}
}
