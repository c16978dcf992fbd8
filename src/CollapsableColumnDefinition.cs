/*
 * A grid column that can be hidden without losing its configured width. Setting Collapsed re-runs
 * coercion of Width and MinWidth, and while it is true both coerce to zero. Clearing it restores
 * the locally set values, because coercion changes only the effective value and not the stored
 * one.
 */
using System.Windows;
using System.Windows.Controls;

namespace CSM.Controls
{
	public class CollapsableColumnDefinition : ColumnDefinition
	{
		public static DependencyProperty CollapsedProperty = DependencyProperty.Register( "Collapsed", typeof( bool ), typeof( CollapsableColumnDefinition ),
			new PropertyMetadata( false, OnCollapsedChanged ) );

		public bool Collapsed
		{
			get => (bool)GetValue( CollapsedProperty );
			set => SetValue( CollapsedProperty, value );
		}

		static CollapsableColumnDefinition()
		{
			// These overrides keep the usual defaults of one star width and zero minimum while
			// attaching the coerce callbacks; without them Collapsed would have no effect on
			// layout.
			WidthProperty.OverrideMetadata( typeof( CollapsableColumnDefinition ), new FrameworkPropertyMetadata( new GridLength( 1, GridUnitType.Star ), null, CoerceWidth ) );
			MinWidthProperty.OverrideMetadata( typeof( CollapsableColumnDefinition ), new FrameworkPropertyMetadata( 0.0, null, CoerceMinWidth ) );
		}

		public static void SetCollapsed( DependencyObject obj, bool collapsed )
		{
			obj.SetValue( CollapsedProperty, collapsed );
		}

		public static bool GetCollapsed( DependencyObject obj )
		{
			return (bool)obj.GetValue( CollapsedProperty );
		}

		private static void OnCollapsedChanged( DependencyObject obj, DependencyPropertyChangedEventArgs e )
		{
			// Width and MinWidth must be re-coerced by hand here, because their own values did not
			// change and WPF would not otherwise run CoerceWidth and CoerceMinWidth again.
			obj.CoerceValue( WidthProperty );
			obj.CoerceValue( MinWidthProperty );
		}

		private static object CoerceWidth( DependencyObject obj, object value )
		{
			var columnDefinition = (CollapsableColumnDefinition)obj;
			if( !columnDefinition.Collapsed )
				return value;

			return new GridLength( 0 );
		}

		private static object CoerceMinWidth( DependencyObject obj, object value )
		{
			var columnDefinition = (CollapsableColumnDefinition)obj;
			if( !columnDefinition.Collapsed )
				return value;

			return 0.0;
		}
	}
}
