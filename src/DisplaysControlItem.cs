/*
 * An item container for DisplaysControl. Its Position drives layout in DisplaysControlPanel, and
 * its primary and availability flags can be bound to item data.
 */
using System.Windows;
using System.Windows.Controls;

namespace CSM.Controls
{
	public class DisplaysControlItem : ListBoxItem
	{
		/// <summary>
		/// The Rect holds fractions of the panel's layout area, not pixels. Rect.Empty means the
		/// item is measured and arranged at zero size. AffectsParentMeasure makes the parent panel
		/// re-measure whenever Position changes.
		/// </summary>
		public static readonly DependencyProperty PositionProperty =
			DependencyProperty.Register("Position", typeof(Rect), typeof(DisplaysControlItem),
				new FrameworkPropertyMetadata(Rect.Empty, FrameworkPropertyMetadataOptions.AffectsParentMeasure));

		/// <summary>
		/// Both flags bind two-way by default, so plain bindings write the values back to the
		/// source. IsPrimary defaults to false and IsAvailable to true.
		/// </summary>
		public static readonly DependencyProperty IsPrimaryProperty =
			DependencyProperty.Register("IsPrimary", typeof(bool), typeof(DisplaysControlItem),
				new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		public static readonly DependencyProperty IsAvailableProperty =
			DependencyProperty.Register("IsAvailable", typeof(bool), typeof(DisplaysControlItem),
				new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		static DisplaysControlItem()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(DisplaysControlItem),
				new FrameworkPropertyMetadata(typeof(DisplaysControlItem)));
		}

		public Rect Position
		{
			get => (Rect) GetValue(PositionProperty);
			set => SetValue(PositionProperty, value);
		}

		public bool IsPrimary
		{
			get => (bool) GetValue(IsPrimaryProperty);
			set => SetValue(IsPrimaryProperty, value);
		}

		public bool IsAvailable
		{
			get => (bool) GetValue(IsAvailableProperty);
			set => SetValue(IsAvailableProperty, value);
		}
	}
}
