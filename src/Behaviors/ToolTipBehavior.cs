/*
 * Inheritable attached IsToolTipEnabled flag that copies its value into ToolTipService.IsEnabled
 * on each FrameworkElement it reaches. Setting it to false on a container therefore turns off
 * tooltips for the elements below it.
 */
using System.Windows;
using System.Windows.Controls;

using CSM.Controls.Extensions;

namespace CSM.Controls.Behaviors
{
	public class ToolTipBehavior
	{
		public static readonly DependencyProperty IsToolTipEnabledProperty =
			DependencyProperty.RegisterAttached("IsToolTipEnabled",
			                                    typeof (bool),
			                                    typeof (ToolTipBehavior),
			                                    new FrameworkPropertyMetadata(true,
			                                                                  FrameworkPropertyMetadataOptions.Inherits,
			                                                                  OnIsToolTipEnabledChanged));

		public static bool GetIsToolTipEnabled(System.Windows.FrameworkElement obj)
		{
			return (bool)obj.GetValue(IsToolTipEnabledProperty);
		}

		public static void SetIsToolTipEnabled(System.Windows.FrameworkElement obj, bool value)
		{
			obj.SetValue(IsToolTipEnabledProperty, value);
		}

		private static void OnIsToolTipEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var element = d as FrameworkElement;
			if (element == null)
				return;

			// The callback runs only when the value changes, so elements still at the default of
			// true keep whatever ToolTipService.IsEnabled they already had.
			element.SetValue(ToolTipService.IsEnabledProperty, e.NewValue);
		}
	}
}
