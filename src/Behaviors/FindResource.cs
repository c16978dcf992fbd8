/*
 * Attached ResourceKey property for a FrameworkElement. Whenever the value changes, a trace
 * assertion checks that the key resolves to a resource from that element's position in the tree.
 */
using System.Windows;

namespace CSM.Controls.Behaviors
{
	public class FindResource
	{
		public static readonly DependencyProperty ResourceKeyProperty =
			DependencyProperty.RegisterAttached("ResourceKey", typeof (string), typeof (FindResource),
			                                    new FrameworkPropertyMetadata(string.Empty, OnResourceKeyChanged));


		public static string GetResourceKey(FrameworkElement obj)
		{
			return (string)obj.GetValue(ResourceKeyProperty);
		}

		public static void SetResourceKey(FrameworkElement obj, string value)
		{
			obj.SetValue(ResourceKeyProperty, value);
		}

		private static void OnResourceKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var element = (FrameworkElement) d;

			string key = GetResourceKey(element);

			// TryFindResource returns null when no resource is found under the key, which makes
			// the assertion fail.
			Ralsavel.Diagnostics.Trace.Assert(element.TryFindResource(key) != null);
		}
	}
}
