/*
 * Extends ScrollViewer with two object-valued properties, Header and Overlay, kept in dependency
 * properties. The default style key points at this type, so the theme style for
 * TimelineScrollViewer supplies its template. Mouse wheel handling is passed straight to the base
 * class.
 */
using System.Windows;

namespace CSM.Controls.TimelineControls
{
    public class TimelineScrollViewer : System.Windows.Controls.ScrollViewer
    {
        public static readonly DependencyProperty HeaderProperty;
        public static readonly DependencyProperty OverlayProperty;

        static TimelineScrollViewer()
        {
            // Both are registered with RegisterAttached, so the same properties can also be stored
            // on other elements with SetValue. The wrappers below read and write them on this
            // viewer.
            HeaderProperty = DependencyProperty.RegisterAttached("Header", typeof (object), typeof (TimelineScrollViewer), new PropertyMetadata());
            OverlayProperty = DependencyProperty.RegisterAttached("Overlay", typeof (object), typeof (TimelineScrollViewer), new PropertyMetadata());

            DefaultStyleKeyProperty.OverrideMetadata(typeof (TimelineScrollViewer), new FrameworkPropertyMetadata(typeof (TimelineScrollViewer)));
        }

        public object Header
        {
            get
            {
                return GetValue(HeaderProperty);
            }
            set
            {
                SetValue(HeaderProperty, value);
            }
        }

        public object Overlay
        {
            get
            {
                return GetValue(OverlayProperty);
            }
            set
            {
                SetValue(OverlayProperty, value);
            }
        }

        protected override void OnPreviewMouseWheel(System.Windows.Input.MouseWheelEventArgs e)
        {
            base.OnPreviewMouseWheel(e);
        }
    }
}
