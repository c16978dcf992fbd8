/*
 * Day field of a date editor. Arrow steps move the whole date by one day, typed input replaces
 * only the day, and the maximum is the number of days in the current month.
 */
using CSM.Common.Extensions;
using System;

namespace CSM.Controls.DateViewModelParts
{
    public class DayPartViewModel : DateTimePartViewModel
    {
        #region Public Function

        public DayPartViewModel(DateControl parent) : base(parent) { }

        public override void SetMaxValuePart() => Value = Value.SetDay(MaxValuePart);

        #endregion

        #region Public Property

        public override bool IsReadOnly => false;

        public override bool IsFocusable => true;

        #endregion

        #region Protected Function

        public override void ValueUp()
        {
            // AddDays carries into the month and year, so 31 Jan plus one day gives 1 Feb.
            Value = Value.AddDays(1);
            Parent.SelectAll();
        }

        public override void ValueDown()
        {
            Value = Value.AddDays(-1);
            Parent.SelectAll();
        }

        public override DateTime SetNewValuePart(DateTime newValue) => Value.SetDay(newValue.Day);

        #endregion

        #region Protected Property

        /// <summary>
        /// Depends on Value: February 2024 gives 29, and April gives 30.
        /// </summary>
        protected override int MaxValuePart => DateTime.DaysInMonth(Value.Year, Value.Month);

        protected override int MaxValueLength => 2;

        #endregion
    }
}
