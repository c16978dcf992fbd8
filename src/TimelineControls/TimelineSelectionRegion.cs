/*
 * Holds the two optional times that bound a selection region and has no logic of its own.
 * TimelineSelectionPanel reads them to place the control. The default style key points at this
 * type, so its theme style supplies the visuals.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CSM.Controls.TimelineControls
{
    public class TimelineSelectionRegion : Control
    {
        /// <summary>
        /// AffectsArrange invalidates this control's own arrangement when either time changes. The
        /// two times may come in either order, since the panel sorts them.
        /// </summary>
        public static readonly DependencyProperty FirstSelectionTimeProperty = DependencyProperty.Register("FirstSelectionTime", typeof (DateTime?), typeof (TimelineSelectionRegion), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange));
        public static readonly DependencyProperty SecondSelectionTimeProperty = DependencyProperty.Register("SecondSelectionTime", typeof (DateTime?), typeof (TimelineSelectionRegion), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange));

        static TimelineSelectionRegion()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (TimelineSelectionRegion), new FrameworkPropertyMetadata(typeof (TimelineSelectionRegion)));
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
    }
}
