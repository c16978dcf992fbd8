/*
 * A single-selection ListBox whose item containers are always DisplaysControlItem, so each
 * generated item carries the Position, IsPrimary and IsAvailable properties.
 */
using System.Windows;
using System.Windows.Controls;

namespace CSM.Controls
{
	public class DisplaysControl : ListBox
	{
		/// <summary>
		/// Defaults to 1.0. Because it is registered with AffectsMeasure, changing it starts a new
		/// measure pass.
		/// </summary>
		public static readonly DependencyProperty AspectRatioProperty =
			DependencyProperty.Register("AspectRatio", typeof(double), typeof(DisplaysControl),
				new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

		static DisplaysControl()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(DisplaysControl),
				new FrameworkPropertyMetadata(typeof(DisplaysControl)));

			SelectionModeProperty.OverrideMetadata(typeof (DisplaysControl),
				new FrameworkPropertyMetadata(SelectionMode.Single));
		}

		public double AspectRatio
		{
			get { return (double)GetValue(AspectRatioProperty); }
			set { SetValue(AspectRatioProperty, value); }
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			return new DisplaysControlItem();
		}
	}
}
