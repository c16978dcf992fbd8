using System.Windows;
using System.Windows.Controls;

namespace CSM.Controls.Behaviors {
	/// <summary>
	/// Extendeds visual controls by adding additional features (dependency properties) to them.
	/// </summary>
	public class ControlExtension {
		/// <summary>
		/// Defines orientation of control which supports it (<see cref="WrapPanel"/>, <see cref="StackPanel"/> e.t.c.)
		/// </summary>
		public static readonly DependencyProperty OrientationProperty =
			DependencyProperty.RegisterAttached("Orientation", typeof(Orientation), typeof(ControlExtension),
				new FrameworkPropertyMetadata(Orientation.Horizontal));

		/// <summary>
		/// Attached property, default Horizontal, for controls that bind their own orientation to
		/// it.
		/// </summary>
		public static void SetOrientation(DependencyObject d, Orientation value) {
			d.SetValue(OrientationProperty, value);
		}

		public static Orientation GetOrientation(DependencyObject d) {
			return (Orientation)d.GetValue(OrientationProperty);
		}
	}
}
