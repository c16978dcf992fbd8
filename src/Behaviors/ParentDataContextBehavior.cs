using System.Windows;

namespace CSM.Controls.Behaviors
{
	/// <summary>
	/// Provides a dependency property that allows an value to flow down the 
	/// visual tree.
	/// 
	/// In your view model, bind to this property and set it to some value
	/// based on a user's input and all elements on the visual tree will
	/// be able to access the value and perform an action.
	/// </summary>
	public class ParentDataContextBehavior
	{
		/// <summary>
		/// Inherited like GlobalSearchFilter, so templated descendants can reach an ancestor's
		/// object after their own DataContext changes.
		/// </summary>
		public static readonly DependencyProperty DataContextProperty =
			DependencyProperty.RegisterAttached("DataContext",
			                                    typeof (object),
			                                    typeof (ParentDataContextBehavior),
			                                    new FrameworkPropertyMetadata(null,
			                                                                  FrameworkPropertyMetadataOptions.Inherits));

		public static object GetDataContext(DependencyObject d)
		{
			return d.GetValue(DataContextProperty);
		}

		public static void SetDataContext(DependencyObject d, object value)
		{
			d.SetValue(DataContextProperty, value);
		}
	}
}
