/*
 * Fixed text between date fields, read-only and not focusable. Its ValueString is kept in its own
 * field and raised through SetProperty instead of being derived from Value, and every stepping or
 * setting member does nothing.
 */
using System;

namespace CSM.Controls.DateViewModelParts
{
    public class SeparatorPartViewModel : DateTimePartViewModel
    {
        #region Fields

        private string _valueString;

        #endregion

        #region Public Function

        public SeparatorPartViewModel(DateControl parent) : base(parent) { }

        #endregion

        #region Public Property
        public override string ValueString
        {
            get => _valueString;
            set => SetProperty(ref _valueString, value);
        }

        public override void SetMaxValuePart() { }

        public override bool IsReadOnly => true;

        public override bool IsFocusable => false;

        #endregion 

        #region Protected Function

        public override void ValueUp() { }

        public override void ValueDown() { }

        /// <summary>
        /// Returns default(DateTime), which is DateTime.MinValue, and leaves Value untouched.
        /// </summary>
        public override DateTime SetNewValuePart(DateTime newValue) => default(DateTime);

        #endregion

        #region Protected Property
        protected override int MaxValuePart => -1;

        protected override int MaxValueLength => -1;

        #endregion
    }
}
