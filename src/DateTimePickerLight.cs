/*
 * Edits one DateTime, Value, through two local-time parts, PickedDate and PickedTime, converted
 * with the ITimeZone in TimeZone. A change to Value or TimeZone splits Value into the parts
 * through UpdatePickedParts. A change to either part rejoins it with the other half of the current
 * local Value, and the result is converted back into Value. The _updatingPickedParts flag mutes
 * the part callbacks while UpdatePickedParts writes the parts, which breaks the loop between the
 * two directions. The static callbacks forward to the instance handlers of the same name.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Clt;
using CSM.Common.Extensions;
using CSM.Controls.Behaviors;
using CSM.Controls.Properties;

namespace CSM.Controls
{
    public class DateTimePickerLight : Control
    {
        /// <summary>
        /// Parsed once and shared by every instance as the TitleBrush default.
        /// </summary>
        private static readonly SolidColorBrush DefaultForegroundBrush;

        public static readonly DependencyProperty ValueProperty;
        public static DependencyProperty DateTitleProperty;
        public static DependencyProperty TimeTitleProperty;
        public static DependencyProperty TitleBrushProperty;
        public static DependencyProperty TitleFontSizeProperty;
        public static DependencyProperty TimeFontSizeProperty;
        public static readonly DependencyProperty PickedDateProperty;
        public static readonly DependencyProperty PickedTimeProperty;
        public static readonly DependencyProperty OrientationProperty;
        public static readonly DependencyProperty TitlesVisibleProperty;
        public static readonly DependencyProperty TimeVisibleProperty;
        public static readonly DependencyProperty TimeZoneProperty;

        /// <summary>
        /// True only while UpdatePickedParts writes the parts, so their callbacks do not write
        /// Value back in the middle of the update.
        /// </summary>
        private bool _updatingPickedParts;

        static DateTimePickerLight()
        {
            DefaultForegroundBrush = (SolidColorBrush)new BrushConverter().ConvertFromString("#CCCCCC");

            // The UtcNow default is read once, when the type initializes, and a default value
            // raises no change callback. Until Value or TimeZone changes, the parts keep their own
            // defaults.
            ValueProperty = DependencyProperty.Register("Value", typeof(DateTime), typeof(DateTimePickerLight), new FrameworkPropertyMetadata(DateTime.UtcNow, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ValueChangedCallback));

            DateTitleProperty = DependencyProperty.Register("DateTitle", typeof(string), typeof(DateTimePickerLight), new FrameworkPropertyMetadata(Properties.Resources.STR_Date));
            TimeTitleProperty = DependencyProperty.Register("TimeTitle", typeof(string), typeof(DateTimePickerLight), new FrameworkPropertyMetadata(Properties.Resources.STR_Time));
            TitleBrushProperty = DependencyProperty.Register("TitleBrush", typeof(Brush), typeof(DateTimePickerLight), new PropertyMetadata(DefaultForegroundBrush));
            TitleFontSizeProperty = DependencyProperty.Register("TitleFontSize", typeof(double), typeof(DateTimePickerLight), new PropertyMetadata(14d));
            TimeFontSizeProperty = DependencyProperty.Register("TimeFontSize", typeof(double), typeof(DateTimePickerLight), new PropertyMetadata(18d));
            // Like Value's default, the Today and Now.TimeOfDay defaults are fixed when the type
            // initializes, not per instance.
            PickedDateProperty = DependencyProperty.Register("PickedDate", typeof(DateTime), typeof(DateTimePickerLight), new FrameworkPropertyMetadata(DateTime.Today, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, PickedDateChangedCallback));
            PickedTimeProperty = DependencyProperty.Register("PickedTime", typeof(TimeSpan), typeof(DateTimePickerLight), new FrameworkPropertyMetadata(DateTime.Now.TimeOfDay, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, PickedTimeChangedCallback));

            OrientationProperty   = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(DateTimePickerLight), new FrameworkPropertyMetadata(Orientation.Vertical));
            TitlesVisibleProperty = DependencyProperty.Register("TitlesVisible", typeof(bool), typeof(DateTimePickerLight), new FrameworkPropertyMetadata(true));
            TimeVisibleProperty   = DependencyProperty.Register("TimeVisible", typeof(bool), typeof(DateTimePickerLight), new FrameworkPropertyMetadata(true));
            // Shares DateTimePresentation's TimeZone property and adds a change callback that
            // splits Value again in the new zone.
            TimeZoneProperty      = DateTimePresentation.TimeZoneProperty.AddOwner(typeof(DateTimePickerLight), new FrameworkPropertyMetadata(OnTimeZoneChanged));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(DateTimePickerLight), new FrameworkPropertyMetadata(typeof(DateTimePickerLight)));
        }

        #region Public fields

        public DateTime Value
        {
            get { return (DateTime)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public DateTime PickedDate
        {
            get { return (DateTime) GetValue(PickedDateProperty); }
            set { SetValue(PickedDateProperty, value); }
        }

        public TimeSpan PickedTime
        {
            get { return (TimeSpan) GetValue(PickedTimeProperty); }
            set { SetValue(PickedTimeProperty, value); }
        }

        public string DateTitle
        {
            get { return (string)GetValue(DateTitleProperty); }
            set { SetValue(DateTitleProperty, value); }
        }

        public string TimeTitle
        {
            get { return (string)GetValue(TimeTitleProperty); }
            set { SetValue(TimeTitleProperty, value); }
        }

        public Brush TitleBrush
        {
            get { return (Brush)GetValue(TitleBrushProperty); }
            set { SetValue(TitleBrushProperty, value); }
        }

        public double TitleFontSize
        {
            get { return (double)GetValue(TitleFontSizeProperty); }
            set { SetValue(TitleFontSizeProperty, value); }
        }

        public double TimeFontSize
        {
            get { return (double)GetValue(TimeFontSizeProperty); }
            set { SetValue(TimeFontSizeProperty, value); }
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public bool TitlesVisible
        {
            get { return (bool)GetValue(TitlesVisibleProperty); }
            set { SetValue(TitlesVisibleProperty, value); }
        }

        public bool TimeVisible
        {
            get { return (bool) GetValue(TimeVisibleProperty); }
            set { SetValue(TimeVisibleProperty, value); }
        }

        public ITimeZone TimeZone
        {
            get { return (ITimeZone)GetValue(TimeZoneProperty); }
            set { SetValue(TimeZoneProperty, value); }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// PickedDate receives the whole local DateTime, time of day included; the date callback
        /// uses only its GetDatePart.
        /// </summary>
        private void UpdatePickedParts(DateTime date)
        {
            try
            {
                _updatingPickedParts = true;

                // Needs TimeZone to be set; calling ToLocal on a null TimeZone throws.
                date = TimeZone.ToLocal(date);

                SetCurrentValue(PickedDateProperty, date);
                SetCurrentValue(PickedTimeProperty, date.TimeOfDay);
            }
            finally
            {
                // Reset in finally, so a conversion that throws does not leave later part edits
                // ignored.
                _updatingPickedParts = false;
            }
        }

        #endregion

        #region Property handlers

        private void ValueChangedCallback(DependencyPropertyChangedEventArgs e)
        {
            // In the designer, Value changes leave the parts untouched.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
            UpdatePickedParts((DateTime) e.NewValue);
        }

        private void PickedDateChangedCallback(DependencyPropertyChangedEventArgs e)
        {
            if (_updatingPickedParts)
                return;
            var timeZone    = TimeZone;
            var value       = Value;
            var localValue  = timeZone.ToLocal(value);
            // Keeps the time part of the current local Value and takes the date part of the picked
            // value. A local 14:30 with a newly picked day gives 14:30 on that day, which
            // FromLocal then converts back.
            localValue      = ((DateTime)e.NewValue).GetDatePart() + localValue.GetTimePart();
            value           = timeZone.FromLocal(localValue);
            // SetCurrentValue keeps any binding on Value. The resulting Value change calls
            // UpdatePickedParts, which rewrites both parts from the converted Value while the
            // callbacks are muted.
            SetCurrentValue(ValueProperty, value);
        }

        private void PickedTimeChangedCallback(DependencyPropertyChangedEventArgs e)
        {
            if (_updatingPickedParts)
                return;
            var timeZone   = TimeZone;
            var value      = Value;
            var localValue = timeZone.ToLocal(value);
            // The reverse of the date case: the date part of the current local Value plus the
            // picked time, so picking 09:15 on a local 14:30 Value gives 09:15 on that same day.
            localValue     = localValue.GetDatePart() + (TimeSpan)e.NewValue;
            value          = timeZone.FromLocal(localValue);
            SetCurrentValue(ValueProperty, value);
        }

        private void OnTimeZoneChanged(DependencyPropertyChangedEventArgs e)
        {
            // Value itself is unchanged; only its local parts are recomputed for the new zone.
            UpdatePickedParts(Value);
        }

        #endregion

        #region Private handlers

        /// <summary>
        /// Each static callback casts the sender to this type, which holds because the metadata is
        /// registered on DateTimePickerLight.
        /// </summary>
        private static void ValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateTimePickerLight)d).ValueChangedCallback(e);
        }

        private static void PickedDateChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateTimePickerLight)d).PickedDateChangedCallback(e);
        }

        private static void PickedTimeChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateTimePickerLight)d).PickedTimeChangedCallback(e);
        }

        private static void OnTimeZoneChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateTimePickerLight)d).OnTimeZoneChanged(e);
        }

        #endregion
    }
}
