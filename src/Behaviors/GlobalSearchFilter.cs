using System.Windows;

namespace CSM.Controls.Behaviors
{
	/// <summary>
	/// Provides a dependency property that allows an value to flow down the 
	/// visual tree.  This can be used to implement things like global
	/// text search in list views and such.
	/// 
	/// In your view model, bind to this property and set it to some value
	/// based on a user's input and all elements on the visual tree will
	/// be able to access the value and perform a global action.
	/// </summary>
	public static class GlobalSearchFilter
	{
		/// <summary>
		/// Inherits flag: a value set on an ancestor reaches every descendant unless one of them
		/// sets its own. The default is an empty string.
		/// </summary>
		public static readonly DependencyProperty TextProperty =
			DependencyProperty.RegisterAttached("Text",
			                                    typeof (string),
			                                    typeof (GlobalSearchFilter),
			                                    new FrameworkPropertyMetadata(string.Empty,
			                                                                  FrameworkPropertyMetadataOptions.Inherits));

		public static string GetText(DependencyObject d)
		{
			return (string) d.GetValue(TextProperty);
		}

		public static void SetText(DependencyObject d, string value)
		{
			d.SetValue(TextProperty, value);
		}
	}
}
