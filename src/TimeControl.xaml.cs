/*
 * A time picker split into hour, minute, second and AM/PM fields. Each field is a Grid whose key,
 * click and wheel input is handled here. Value is the single source: OnValueChanged splits it into
 * the displayed fields, and every edit builds a new Value from _hours, Minutes and Seconds, which
 * then refreshes the fields. Digits can be typed one or two at a time, and a second digit moves
 * focus to the next field. Arrow keys and the wheel step a field and carry into the next larger
 * one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CSM.Common;
using CSM.Common.Extensions;
using KeysConverter = System.Windows.Forms.KeysConverter;

namespace CSM.Controls
{
	public partial class TimeControl
	{
		/// <summary>
		/// The designators are read once for the process from the current culture, and DayHalf is
		/// compared against these exact strings.
		/// </summary>
		private static readonly string AmText = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.AMDesignator;
		private static readonly string PmText = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.PMDesignator;
		private static readonly SolidColorBrush BrushTransparent = new SolidColorBrush( Colors.Transparent );

		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
			"Value", typeof( TimeSpan ), typeof( TimeControl ),
			new FrameworkPropertyMetadata(
				new TimeSpan( 12, 0, 0 ), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault
				,
				OnValueChanged ) );

		/// <summary>
		/// 24-hour hour, 0 to 23, that Value is rebuilt from. Hours holds only the displayed hour,
		/// which is 1 to 12 in 12-hour mode, so key handlers update this field and not Hours. It
		/// starts at the hour of Value's default, since the change callback does not run for it.
		/// </summary>
		private int _hours = 12;

		public static readonly DependencyProperty HoursProperty = DependencyProperty.Register(
			"Hours", typeof( int ), typeof( TimeControl ),
			new UIPropertyMetadata( 12 ) );

		public static readonly DependencyProperty MinutesProperty = DependencyProperty.Register(
			"Minutes", typeof( int ), typeof( TimeControl ),
			new UIPropertyMetadata( 0 ) );

		public static readonly DependencyProperty SecondsProperty = DependencyProperty.Register(
			"Seconds", typeof( int ), typeof( TimeControl ),
			new UIPropertyMetadata( 0 ) );

		public static readonly DependencyProperty DayHalfProperty = DependencyProperty.Register(
			"DayHalf", typeof( string ), typeof( TimeControl ),
			new UIPropertyMetadata( " " ) );

		public static readonly DependencyProperty Is12HoursFormatProperty = DependencyProperty.Register(
			"Is12HoursFormat", typeof( bool ), typeof( TimeControl ),
			new UIPropertyMetadata( CultureInfoConfiguration.SystemCultureInfo.DateTimeFormat.ShortTimePattern.Contains( "t" ) ) );

		public static readonly DependencyProperty SelectionBrushProperty = DependencyProperty.Register(
			"SelectionBrush", typeof( Brush ), typeof( TimeControl ),
			new UIPropertyMetadata( new SolidColorBrush( Colors.LightGray ), OnSelectionBrushChanged ) );

		public static readonly DependencyProperty SelectionOpacityProperty = DependencyProperty.Register(
			"SelectionOpacity", typeof( double ), typeof( TimeControl ),
			new UIPropertyMetadata( 0.4, OnSelectionOpacityChanged ) );

		public static readonly DependencyProperty ShowSecondsProperty = DependencyProperty.Register(
			"ShowSeconds", typeof( bool ), typeof( TimeControl ),
			new FrameworkPropertyMetadata( true ) );

		public TimeControl()
		{
			var keysConverter = new KeysConverter();

			// The first letter of each designator becomes the key that picks that half of the day.
			// If that letter cannot be mapped to a key, the empty catch leaves the key at
			// Key.None.
			if( AmText.Length > 0 )
			{
				try
				{
					var virtualKey = (int)keysConverter.ConvertFromString( AmText.ToUpper().Substring( 0, 1 ) );

					_amKey = KeyInterop.KeyFromVirtualKey( virtualKey );
				}
				catch
				{
				}
			}

			if( PmText.Length > 0 )
			{
				try
				{
					var virtualKey = (int)keysConverter.ConvertFromString( PmText.ToUpper().Substring( 0, 1 ) );

					_pmKey = KeyInterop.KeyFromVirtualKey( virtualKey );
				}
				catch
				{
				}
			}

			InitializeComponent();
			UpdateSelectionBrush();
		}

		public TimeSpan Value
		{
			get => (TimeSpan)GetValue( ValueProperty );
			set => SetValue( ValueProperty, value );
		}

		public int Hours
		{
			get => (int)GetValue( HoursProperty );
			set => SetValue( HoursProperty, value );
		}

		public int Minutes
		{
			get => (int)GetValue( MinutesProperty );
			set => SetValue( MinutesProperty, value );
		}

		public int Seconds
		{
			get => (int)GetValue( SecondsProperty );
			set => SetValue( SecondsProperty, value );
		}

		public string DayHalf
		{
			get => (string)GetValue( DayHalfProperty );
			set => SetValue( DayHalfProperty, value );
		}

		public bool Is12HoursFormat
		{
			get => (bool)GetValue( Is12HoursFormatProperty );
			set => SetValue( Is12HoursFormatProperty, value );
		}

		public Brush SelectionBrush
		{
			get => (Brush)GetValue( SelectionBrushProperty );
			set => SetValue( SelectionBrushProperty, value );
		}

		public double SelectionOpacity
		{
			get => (double)GetValue( SelectionOpacityProperty );
			set => SetValue( SelectionOpacityProperty, value );
		}

		public bool ShowSeconds
		{
			get => (bool)GetValue( ShowSecondsProperty );
			set => SetValue( ShowSecondsProperty, value );
		}

		#region DependencyProperty

		private static void OnValueChanged( DependencyObject obj, DependencyPropertyChangedEventArgs e )
		{
			var source = (TimeControl)obj;

			var value = (TimeSpan)e.NewValue;
			bool is12Hours = source.Is12HoursFormat;
			int expandHours = value.Hours;
			int hoursValue;
			if( is12Hours )
			{
				// In 12-hour mode, hours 0 and 12 both display as 12. For example, 13:00 shows 1
				// PM and 00:30 shows 12 AM.
				hoursValue = expandHours % 12;
				hoursValue = hoursValue > 0 ? hoursValue : 12;
			}
			else
			{
				hoursValue = expandHours;
			}

			source._hours = value.Hours;
			source.Hours = hoursValue;
			source.Minutes = value.Minutes;
			source.Seconds = value.Seconds;
			// Hours 12 to 23 are PM and hours 0 to 11 are AM. DayHalf is set in 24-hour mode too.
			source.DayHalf = expandHours - 12 >= 0 ? PmText : AmText;
		}

		private static void OnSelectionBrushChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
		{
			( (TimeControl)o ).UpdateSelectionBrush();
		}

		private static void OnSelectionOpacityChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
		{
			( (TimeControl)o ).UpdateSelectionBrush();
		}

		#endregion

		#region EventHandler

		/// <summary>
		/// KeyDown handler shared by all four field grids, which are told apart by their Name, so a
		/// grid named differently in XAML gets no handling. Each branch changes the fields or
		/// _hours, and Value is rebuilt once at the end.
		/// </summary>
		private void Down( object sender, KeyEventArgs args )
		{
			bool valueChanged = false;
			bool numericPressed = false;
			var grid = sender as Grid;

			if( grid == null )
			{
				return;
			}

			if( args.Key.IsVerticalArrow() )
			{
				switch( grid.Name )
				{
					case "PART_Seconds":
						ProcessSeconds( args.Key );
						break;
					case "PART_Minutes":
						ProcessMinutes( args.Key );
						break;
					case "PART_Hours":
						ProcessHours( args.Key );
						break;
					case "PART_Half":
						SwitchDayPart();
						break;
				}
				valueChanged = true;
				args.Handled = true;
			}
			else if( args.Key.IsNumeric() )
			{
				int newNumberValue = args.Key.GetNumber();
				// The flag is true when the previous key was a digit in this field. The first
				// digit sets it, so the next digit is combined with it.
				bool dualNumeralInput = _secondNumericPress;

				if( !dualNumeralInput )
				{
					_secondNumericPress = !_secondNumericPress;
				}

				switch( grid.Name )
				{
					case "PART_Seconds":
						if( dualNumeralInput )
						{
							// The previous digit becomes the tens digit, so 4 then 5 gives 45. If
							// the pair reaches 60 or more, the new digit stands alone, so 7 then 8
							// gives 8.
							newNumberValue += Seconds * 10;
							if( newNumberValue < 0 || newNumberValue >= 60 )
							{
								newNumberValue -= Seconds * 10;
								_secondNumericPress = true;
							}
						}
						Seconds = newNumberValue;
						break;
					case "PART_Minutes":
						if( dualNumeralInput )
						{
							newNumberValue += Minutes * 10;
							if( newNumberValue < 0 || newNumberValue >= 60 )
							{
								newNumberValue -= Minutes * 10;
								_secondNumericPress = true;
							}
						}
						Minutes = newNumberValue;
						break;
					case "PART_Hours":
						if( Is12HoursFormat )
						{
							if( dualNumeralInput )
							{
								newNumberValue += Hours * 10;
								// Hours 0 to 12 are valid here: 1 then 2 gives 12, while 1 then 5
								// falls back to 5.
								if( newNumberValue < 0 || newNumberValue >= 13 )
								{
									newNumberValue -= Hours * 10;
									_secondNumericPress = true;
								}
							}
							// Typed 12-hour input is mapped to 24-hour time. 12 becomes 0 and PM
							// then adds 12, so 12 PM is 12 and 12 AM is 0.
							newNumberValue = newNumberValue == 12 ? 0 : newNumberValue;
							newNumberValue += DayHalf == AmText ? 0 : 12;
						}
						else
						{
							if( dualNumeralInput )
							{
								newNumberValue += Hours * 10;
								if( newNumberValue < 0 || newNumberValue >= 24 )
								{
									newNumberValue -= Hours * 10;
									_secondNumericPress = true;
								}
							}
							newNumberValue = newNumberValue == 24 ? 0 : newNumberValue;
						}
						// Only _hours is updated, because Hours is rewritten from the new Value at
						// the end of the handler.
						_hours = newNumberValue;
						break;
				}
				numericPressed = true;
				valueChanged = true;
				if( dualNumeralInput )
				{
					// After the second digit, focus moves to the next field, and a wrapped request
					// lets it go from the last field back to the first. A digit that fell back to
					// standing alone also moves on.
					MoveFocus( FocusNavigationDirection.Next, grid );
				}
				args.Handled = true;
			}
			else if( args.Key == _amKey || args.Key == _pmKey )
			{
				if( Is12HoursFormat )
				{
					if( grid.Name == "PART_Half" )
					{
						// The designator's initial works only in the AM/PM field and only in
						// 12-hour mode. It keeps the displayed hour: 3 with PM gives _hours 15.
						DayHalf = args.Key == _amKey ? AmText : PmText;
						int newHoursValue = Hours == 12 ? 0 : Hours;
						newHoursValue += DayHalf == AmText ? 0 : 12;
						_hours = newHoursValue;
						valueChanged = true;
					}
				}
			}

			if( valueChanged )
			{
				// When the time differs, assigning Value runs OnValueChanged, which rewrites
				// Hours, Minutes, Seconds and DayHalf from it.
				Value = new TimeSpan( _hours, Minutes, Seconds );
			}

			// Any key that is not a digit breaks a digit pair, so the next digit starts a fresh
			// value.
			if( !numericPressed )
			{
				_secondNumericPress = false;
			}
		}

		private void SwitchDayPart()
		{
			if( Is12HoursFormat )
			{
				DayHalf = DayHalf == AmText ? PmText : AmText;
				// Switching the half keeps the displayed hour, so 3 PM becomes 3 AM and _hours
				// goes from 15 to 3.
				int newHoursValue = Hours == 12 ? 0 : Hours;
				newHoursValue += DayHalf == AmText ? 0 : 12;
				_hours = newHoursValue;
			}
		}

		private void ProcessHours( Key pressedKey )
		{
			if( pressedKey == Key.Up )
			{
				// _hours wraps across the whole day, so in 12-hour mode, stepping up from 11 AM
				// moves into 12 PM instead of staying in the same half.
				_hours = _hours >= 23 ? 0 : _hours + 1;
			}

			if( pressedKey == Key.Down )
			{
				_hours = _hours <= 0 ? 23 : _hours - 1;
			}
		}

		private void ProcessMinutes( Key pressedKey )
		{
			if( pressedKey == Key.Up )
			{
				if( Minutes >= 59 )
				{
					Minutes = 0;
					// Wrapping from 59 to 0 carries one hour, so 10:59 becomes 11:00 and, going
					// down, 11:00 becomes 10:59.
					ProcessHours( pressedKey );
				}
				else
				{
					++Minutes;
				}
			}

			if( pressedKey == Key.Down )
			{
				if( Minutes <= 0 )
				{
					Minutes = 59;
					ProcessHours( pressedKey );
				}
				else
				{
					--Minutes;
				}
			}
		}

		private void ProcessSeconds( Key pressedKey )
		{
			if( pressedKey == Key.Up )
			{
				if( Seconds >= 59 )
				{
					Seconds = 0;
					// A second wrap carries into minutes, which can carry into hours, so 23:59:59
					// steps up to 00:00:00.
					ProcessMinutes( pressedKey );
				}
				else
				{
					++Seconds;
				}
			}

			if( pressedKey == Key.Down )
			{
				if( Seconds <= 0 )
				{
					Seconds = 59;
					ProcessMinutes( pressedKey );
				}
				else
				{
					--Seconds;
				}
			}
		}

		private void MoveFocus( FocusNavigationDirection direction, Grid focusContainer )
		{
			var request = new TraversalRequest( direction );
			request.Wrapped = true;
			focusContainer.MoveFocus( request );
		}

		private void Grid_GotFocus( object sender, RoutedEventArgs e )
		{
			var grid = sender as Grid;
			if( grid == null )
			{
				return;
			}

			// Focus shows the field highlight and clears any pending digit, so each visit to a
			// field starts a new entry.
			grid.Background = _selectionBrush;
			_secondNumericPress = false;
		}

		private void Grid_LostFocus( object sender, RoutedEventArgs e )
		{
			var grid = sender as Grid;
			if( grid == null )
			{
				return;
			}

			grid.Background = BrushTransparent;
			_secondNumericPress = false;
		}

		private void Grid_MouseDown( object sender, MouseButtonEventArgs e )
		{
			var grid = sender as Grid;
			if( grid == null )
			{
				return;
			}
			// Clicking a field gives it keyboard focus so that the typing and arrow handling apply
			// to it.
			grid.Focus();
			e.Handled = true;
		}

		private void Grid_MouseWheel( object sender, MouseWheelEventArgs e )
		{
			var grid = sender as Grid;
			if( grid == null )
			{
				return;
			}

			var source = PresentationSource.FromVisual( grid );
			if( source == null )
			{
				return;
			}

			// A wheel notch is turned into a synthetic Up or Down key press raised on the grid, so
			// it reaches the same KeyDown handling as an arrow key.
			var key = e.Delta > 0 ? Key.Up : Key.Down;

			grid.RaiseEvent( new KeyEventArgs( Keyboard.PrimaryDevice, source, 0, key )
			{
				RoutedEvent = Keyboard.KeyDownEvent
			} );
		}

		#endregion

		#region Helpers

		private void UpdateSelectionBrush()
		{
			// The brush is cloned so that setting its opacity leaves the shared SelectionBrush
			// unchanged. A grid that already has focus keeps the old brush until focus returns to
			// it.
			_selectionBrush = SelectionBrush.Clone();
			_selectionBrush.Opacity = SelectionOpacity;
		}

		#endregion

		private bool _secondNumericPress;
		private Brush _selectionBrush;
		private readonly Key _amKey;
		private readonly Key _pmKey;
	}
}
