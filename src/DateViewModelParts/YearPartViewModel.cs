/*
 * Year field of a date editor. Arrow steps move by whole years, and typed input replaces only the
 * year, capped at 3000 and four digits.
 */
using CSM.Common.Extensions;
using System;

namespace CSM.Controls.DateViewModelParts
{
    public class YearPartViewModel : DateTimePartViewModel
    {
        #region Public Function

        public YearPartViewModel(DateControl parent) : base(parent) { }

        /// <summary>
        /// Sets the current year, not MaxValuePart.
        /// </summary>
        public override void SetMaxValuePart() => Value = Value.SetYear(DateTime.Now.Year);

        #endregion

        #region Public Property

        public override bool IsReadOnly => false;

        public override bool IsFocusable => true;

        #endregion

        #region Protected Function

        public override void ValueUp()
        {
            // AddYears clamps a leap day, so 29 Feb 2024 becomes 28 Feb 2025.
            Value = Value.AddYears(1);
            Parent.SelectAll();
        }

        public override void ValueDown()
        {
            Value = Value.AddYears(-1);
            Parent.SelectAll();
        }


        /// <summary>
        /// Caps the typed year: 3500 becomes 3000, while 2025 stays 2025.
        /// </summary>
        public override DateTime SetNewValuePart(DateTime newValue) => Value.SetYear(Math.Min(newValue.Year, MaxValuePart));

        #endregion

        #region Protected Property

        protected override int MaxValuePart => 3000;

        protected override int MaxValueLength => 4;

        #endregion

    }
}
