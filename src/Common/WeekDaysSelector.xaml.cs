/*
 * Provides a user control whose SelectedDays dependency property holds a DaysOfWeek value, and a
 * converter that turns that value into one boolean per day. Convert tests whether the day passed
 * as parameter is set and remembers the whole value. ConvertBack then flips that day's bit in the
 * remembered value, so it depends on an earlier Convert on the same converter instance.
 */
namespace CSM.Controls.Common
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    using CSM.Common;

    public partial class WeekDaysSelector : UserControl
    {
        #region Constructors and Destructors

        public WeekDaysSelector()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Defaults to Monday and binds two-way by default, so markup bindings write changes back
        /// without stating a mode.
        /// </summary>
        public static readonly DependencyProperty SelectedDaysProperty = DependencyProperty.Register(
            "SelectedDays", 
            typeof(DaysOfWeek), 
            typeof(WeekDaysSelector), 
            new FrameworkPropertyMetadata(DaysOfWeek.Monday, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public DaysOfWeek SelectedDays
        {
            get
            {
                return (DaysOfWeek)this.GetValue(SelectedDaysProperty);
            }

            set
            {
                this.SetValue(SelectedDaysProperty, value);
            }
        }

        #endregion
    }

    public class DaysOfWeekBoolConverter : IValueConverter
    {
        #region Fields

        /// <summary>
        /// Holds the value from the most recent Convert call, shared by every binding that uses
        /// this instance.
        /// </summary>
        private DaysOfWeek target;

        #endregion

        #region Public Methods and Operators

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DaysOfWeek day = (DaysOfWeek)parameter;
            this.target = (DaysOfWeek)value;

            // A day counts as selected when its bit overlaps the bound value; value Monday with
            // parameter Monday gives a non-zero AND and returns true.
            return (day & this.target) != DaysOfWeek.NoDays;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The incoming bool is ignored; the parameter's bit is XORed into the remembered
            // value, so a stored Monday with parameter Monday becomes zero.
            this.target ^= (DaysOfWeek)parameter;
            return this.target;
        }
        #endregion
    }
}
