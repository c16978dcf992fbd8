/*
 * Declares the public inputs of a timeline selection: the visible range from FirstTime to
 * LastTime, two optional selection times, and a flag for showing the region between them. It has
 * no code beyond these dependency properties. Overriding the default style key in the static
 * constructor makes WPF apply the theme style defined for this type.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CSM.Controls.TimelineControls
{
    public class TimelineSelectionControl : Control
    {
        /// <summary>
        /// DateTime.UtcNow is read once, when the static field is initialized. Every instance
        /// without a set value therefore shares that same moment as its default.
        /// </summary>
        public static readonly DependencyProperty FirstTimeProperty = DependencyProperty.Register("FirstTime", typeof (DateTime), typeof (TimelineSelectionControl), new FrameworkPropertyMetadata(DateTime.UtcNow));
        public static readonly DependencyProperty LastTimeProperty = DependencyProperty.Register("LastTime", typeof (DateTime), typeof (TimelineSelectionControl), new FrameworkPropertyMetadata(DateTime.UtcNow));
        /// <summary>
        /// Null means the selection point is unset. Binding two-way by default lets values changed
        /// inside the control flow back to the bound source without Mode=TwoWay in XAML.
        /// </summary>
        public static readonly DependencyProperty FirstSelectionTimeProperty = DependencyProperty.Register("FirstSelectionTime", typeof (DateTime?), typeof (TimelineSelectionControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty SecondSelectionTimeProperty = DependencyProperty.Register("SecondSelectionTime", typeof (DateTime?), typeof (TimelineSelectionControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty ShowSelectionRegionProperty = DependencyProperty.Register("ShowSelectionRegion", typeof (bool), typeof (TimelineSelectionControl), new FrameworkPropertyMetadata(true));

        static TimelineSelectionControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (TimelineSelectionControl), new FrameworkPropertyMetadata(typeof (TimelineSelectionControl)));
        }

        public DateTime FirstTime
        {
            get
            {
                return (DateTime) GetValue(FirstTimeProperty);
            }
            set
            {
                SetValue(FirstTimeProperty, value);
            }
        }

        public DateTime LastTime
        {
            get
            {
                return (DateTime) GetValue(LastTimeProperty);
            }
            set
            {
                SetValue(LastTimeProperty, value);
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

        public bool ShowSelectionRegion
        {
            get
            {
                return (bool) GetValue(ShowSelectionRegionProperty);
            }
            set
            {
                SetValue(ShowSelectionRegionProperty, value);
            }
        }
    }
}
