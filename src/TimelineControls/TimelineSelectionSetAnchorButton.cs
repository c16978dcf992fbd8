/*
 * Drives a two-point selection from one button. Each click records CurrentTime into the next free
 * selection slot, and a click with both slots filled clears them. ActiveAnchorCount is never taken
 * from its own set value: its coerce callback returns the number of non-null selection times, and
 * each change to either time reruns that coercion. Selection times are written with
 * SetCurrentValue and bind two-way by default, so clicks update bound sources without replacing
 * their bindings.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CSM.Controls.TimelineControls
{
    public class TimelineSelectionSetAnchorButton : Button
    {
        /// <summary>
        /// Any value set here is overridden by coercion, so reading it yields 0, 1 or 2.
        /// </summary>
        public static readonly DependencyProperty ActiveAnchorCountProperty = DependencyProperty.Register("ActiveAnchorCount", typeof (int), typeof (TimelineSelectionSetAnchorButton), new FrameworkPropertyMetadata(0, null, OnActiveAnchorCountCoerce));
        public static readonly DependencyProperty CurrentTimeProperty = DependencyProperty.Register("CurrentTime", typeof (DateTime), typeof (TimelineSelectionSetAnchorButton), new FrameworkPropertyMetadata(DateTime.UtcNow));
        public static readonly DependencyProperty FirstSelectionTimeProperty = DependencyProperty.Register("FirstSelectionTime", typeof (DateTime?), typeof (TimelineSelectionSetAnchorButton), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectionTimeChanged));
        public static readonly DependencyProperty SecondSelectionTimeProperty = DependencyProperty.Register("SecondSelectionTime", typeof (DateTime?), typeof (TimelineSelectionSetAnchorButton), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectionTimeChanged));

        static TimelineSelectionSetAnchorButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (TimelineSelectionSetAnchorButton), new FrameworkPropertyMetadata(typeof (TimelineSelectionSetAnchorButton)));
        }

        public int ActiveAnchorCount
        {
            get
            {
                return (int) GetValue(ActiveAnchorCountProperty);
            }
            set
            {
                SetValue(ActiveAnchorCountProperty, value);
            }
        }

        public DateTime CurrentTime
        {
            get
            {
                return (DateTime) GetValue(CurrentTimeProperty);
            }
            set
            {
                SetValue(CurrentTimeProperty, value);
            }
        }

        public DateTime? FirstSelectionTime
        {
            get
            {
                return (DateTime?) GetValue(FirstSelectionTimeProperty);
            }
            set
            {
                SetValue(FirstSelectionTimeProperty, value);
            }
        }

        public DateTime? SecondSelectionTime
        {
            get
            {
                return (DateTime?) GetValue(SecondSelectionTimeProperty);
            }
            set
            {
                SetValue(SecondSelectionTimeProperty, value);
            }
        }

        protected override void OnClick()
        {
            base.OnClick();

            // A count of 1 also occurs when only SecondSelectionTime is set. The click then
            // overwrites SecondSelectionTime, and FirstSelectionTime stays null.
            switch (ActiveAnchorCount)
            {
            case 0:
                SetCurrentValue(FirstSelectionTimeProperty, CurrentTime);
                break;

            case 1:
                SetCurrentValue(SecondSelectionTimeProperty, CurrentTime);
                break;

            case 2:
                // Clearing both drops the count back to 0, so the next click starts a new
                // selection.
                SetCurrentValue(FirstSelectionTimeProperty, null);
                SetCurrentValue(SecondSelectionTimeProperty, null);
                break;
            }
        }

        private static object OnActiveAnchorCountCoerce(DependencyObject d, object baseValue)
        {
            var button = (TimelineSelectionSetAnchorButton) d;
            // Each HasValue maps to 0 or 1: both set gives 2, one set gives 1, and neither gives
            // 0.
            return Convert.ToInt32(button.FirstSelectionTime.HasValue) + Convert.ToInt32(button.SecondSelectionTime.HasValue);
        }

        private static void OnSelectionTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Recoercing recomputes ActiveAnchorCount from the new times. This keeps the count in
            // step after clicks and after binding updates from outside.
            d.CoerceValue(ActiveAnchorCountProperty);
        }
    }
}
