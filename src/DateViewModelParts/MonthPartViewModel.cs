/*
 * Month field of a date editor. Arrow steps shift the date by whole months, and typed input
 * replaces only the month, capped at 12 and two digits.
 */
using CSM.Common.Extensions;
using System;

namespace CSM.Controls.DateViewModelParts
{
    public class MonthPartViewModel : DateTimePartViewModel
    {
        #region Public Function

        public MonthPartViewModel(DateControl parent) : base(parent) { }

        public override void SetMaxValuePart() => Value = Value.SetMonth(MaxValuePart);

        #endregion

        #region Public Property

        public override bool IsReadOnly => false;

        public override bool IsFocusable => true;

        #endregion

        #region Protected Function

        public override void ValueUp()
        {
            // AddMonths clamps the day to the target month, so 31 Jan plus one month gives 28 or
            // 29 Feb.
            Value = Value.AddMonths(1);
            Parent.SelectAll();
        }

        public override void ValueDown()
        {
            Value = Value.AddMonths(-1);
            Parent.SelectAll();
        }

        public override DateTime SetNewValuePart(DateTime newValue) => Value.SetMonth(newValue.Month);

        #endregion

        #region Protected Property
        protected override int MaxValuePart => 12;

        protected override int MaxValueLength => 2;

        #endregion
    }
}
