/*
 * A WPF templated date-and-time picker that keeps one combined DateTime, Value, in step with a
 * date part, PickedDate, and a time-of-day part, PickedTime. Setting Value pushes its date and
 * time into the two parts. Changing either part rebuilds Value from PickedDate's date plus
 * PickedTime. Each change callback returns early when the new value equals the old one, which ends
 * the round trip between the three properties. Two relay commands are created per instance and
 * published through dependency properties once the template is applied, so template buttons can
 * jump to today or shift the date by a number of days.
 */
using Microsoft.TeamFoundation.MVVM;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CSM.Common.Extensions;

namespace CSM.Controls
{
    [TemplatePart(Name = "PART_BackButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_ForwardButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_DatePicker", Type = typeof(DatePicker))]
    [TemplatePart(Name = "PART_TodayButton", Type = typeof(Button))]    
    public partial class DateTimePicker
    {        
        /// <summary>
        /// Parsed once and shared by every instance as the registered default of TitleBrush.
        /// </summary>
        private static readonly SolidColorBrush DefaultForegroundBrush = (SolidColorBrush)new BrushConverter().ConvertFromString("#CCCCCC");

        /// <summary>
        /// The DateTime.Now default is evaluated once when the class registers the property. An
        /// unbound picker therefore starts at the moment the type was first loaded, not when the
        /// instance was created.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(DateTime), typeof(DateTimePicker),
            new FrameworkPropertyMetadata(DateTime.Now, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Inherits, ValueChangedCallback));
         
        public static DependencyProperty DateTitleProperty =
            DependencyProperty.Register("DateTitle", typeof(string), typeof(DateTimePicker),
            new FrameworkPropertyMetadata("Date", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static DependencyProperty TimeTitleProperty =
            DependencyProperty.Register("TimeTitle", typeof(string), typeof(DateTimePicker),
            new FrameworkPropertyMetadata("Time", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static DependencyProperty TitleBrushProperty =
            DependencyProperty.Register("TitleBrush", typeof(Brush), typeof(DateTimePicker),
            new PropertyMetadata(DefaultForegroundBrush)); 
        
        public static DependencyProperty TitleFontSizeProperty =
            DependencyProperty.Register("TitleFontSize", typeof(double), typeof(DateTimePicker),
            new PropertyMetadata(14.0)); 
        
        public static DependencyProperty TimeFontSizeProperty =
            DependencyProperty.Register("TimeFontSize", typeof(double), typeof(DateTimePicker),
            new PropertyMetadata(18.0));
        
        /// <summary>
        /// Only the Date component of this value is used when Value is rebuilt, so any time it
        /// carries is dropped there.
        /// </summary>
        public static readonly DependencyProperty PickedDateProperty =
            DependencyProperty.Register("PickedDate", typeof(DateTime), typeof(DateTimePicker),
            new FrameworkPropertyMetadata(DateTime.Today, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                PickedDateChangedCallback));

        /// <summary>
        /// Like Value, this default time of day is captured once at registration.
        /// </summary>
        public static readonly DependencyProperty PickedTimeProperty =
            DependencyProperty.Register("PickedTime", typeof(TimeSpan), typeof(DateTimePicker),
            new FrameworkPropertyMetadata(DateTime.Now.TimeOfDay, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                PickedTimeChangedCallback, CoercePickedTimeCallback));
        
        /// <summary>
        /// Stays null until OnApplyTemplate assigns the instance's relay command.
        /// </summary>
        public static readonly DependencyProperty SelectTodayCommandProperty =
            DependencyProperty.Register("SelectTodayCommand", typeof (ICommand), typeof (DateTimePicker),
            new FrameworkPropertyMetadata(null));
        
        public static readonly DependencyProperty AddDaysCommandProperty =
            DependencyProperty.Register("AddDaysCommand", typeof (ICommand), typeof (DateTimePicker),
            new FrameworkPropertyMetadata(null)); 

        /// <summary>
        /// Created in the constructor and kept for the instance's lifetime, so reapplying the
        /// template reassigns the same objects.
        /// </summary>
        private readonly RelayCommand _selectTodayCommand;
        private readonly RelayCommand _addDaysCommand;

        public DateTimePicker()
        {
            InitializeComponent();

            _selectTodayCommand = new RelayCommand(OnSelectTodayCommand);
            _addDaysCommand = new RelayCommand(OnAddDaysCommand);
        }
        
        /// <summary>
        /// Passes the value through unchanged, so any TimeSpan is accepted. For example, 25 hours
        /// added to a date's midnight gives 01:00 on the next day.
        /// </summary>
        private static object CoercePickedTimeCallback(DependencyObject d, object baseValue)
        {
            return baseValue;
        }

        private static void ValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Reads the registered default of IsInDesignModeProperty rather than this instance's
            // value; a designer host sets that default to true, and no syncing happens then.
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                return;
            }

            if (d as DateTimePicker != null)
            {
                var newValue = (DateTime)e.NewValue;
                // Equals on the boxed values compares DateTime contents, not references.
                if (!e.NewValue.Equals(e.OldValue))
                {
                    var picker = ((DateTimePicker)d);
                    // The full value, time included, goes into PickedDate. Its time part is
                    // ignored when Value is rebuilt, and PickedTime carries the time instead.
                    picker.PickedDate = newValue;
                    picker.PickedTime = newValue.TimeOfDay;
                }
            }
        }

        private static void PickedDateChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue.Equals(e.OldValue))
            {
                return;
            }

            var picker = (DateTimePicker)d;
            var timeOfDay = picker.PickedTime;
            // Skipping the write when Value already matches the rebuilt date and time stops
            // another trip through ValueChangedCallback.
            if (picker.Value != picker.PickedDate.Date.Add(timeOfDay))
            {
                picker.Value = picker.PickedDate.Date.Add(timeOfDay);
            }
        }

        /// <summary>
        /// Unlike the date callback, this one does not compare against Value before writing it. A
        /// value equal to the current one raises no further callback.
        /// </summary>
        private static void PickedTimeChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // For example, PickedDate at midnight plus a new time of 09:15 makes Value that same
            // day at 09:15.
            if (e.NewValue.Equals(e.OldValue))
            {
                return;
            }

            ((DateTimePicker)d).Value = ((DateTimePicker)d).PickedDate.Date.Add((TimeSpan)e.NewValue);
        }

        public DateTime Value
        {
            get { return (DateTime)GetValue(ValueProperty); } 
            set { SetValue(ValueProperty, value); }
        }

        public DateTime PickedDate
        {
            get { return (DateTime)GetValue(PickedDateProperty); } 
            set { SetValue(PickedDateProperty, value); }
        }

        public TimeSpan PickedTime
        {
            get { return (TimeSpan)GetValue(PickedTimeProperty); } 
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
            get { return (Brush) GetValue(TitleBrushProperty); }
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

        public ICommand SelectTodayCommand
        {
            get { return (ICommand)GetValue(SelectTodayCommandProperty);}
            set { SetValue(SelectTodayCommandProperty, value); }
        }

        public ICommand AddDaysCommand
        {
            get { return (ICommand) GetValue(AddDaysCommandProperty);}
            set { SetValue(AddDaysCommandProperty, value);}
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The commands are assigned here rather than in the constructor. Any command set on
            // these properties before the template is applied is replaced.
            SelectTodayCommand = _selectTodayCommand;
            AddDaysCommand = _addDaysCommand;

            Template.GetByName<DatePicker>("PART_DatePicker", this);
        }

        private void OnSelectTodayCommand(object parameter)
        {
            // DateTime.Now includes the current time, but only its date is kept when Value is
            // rebuilt with PickedTime.
            PickedDate = DateTime.Now;
        }

        private void OnAddDaysCommand(object parameter)
        {
            // The command parameter must be a boxed double. An int or string parameter throws
            // InvalidCastException on unboxing. A parameter of -1.0 moves the date back one day.
            PickedDate = PickedDate.AddDays((double)parameter);
        }
    }
}
