/*
 * Implements a draggable marker that holds one nullable time on a timeline. A left press captures
 * the mouse and opens the template's PART_ToolTip popup. Mouse moves turn horizontal pixel
 * distance into a time shift, using the parent TimelineSelectionPanel's range and width. Release,
 * or any loss of capture, closes the popup and ends the drag. While dragging, LayoutUpdated
 * repositions the open popup by calling Popup's private UpdatePosition method, which is found by
 * reflection.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CSM.Common;
using CSM.Common.Extensions;

namespace CSM.Controls.TimelineControls
{
    public class TimelineSelectionAnchor : Control
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof (DataTemplate), typeof (TimelineSelectionAnchor), new FrameworkPropertyMetadata(null));
        /// <summary>
        /// AffectsParentArrange makes the parent panel rerun its arrange pass when Time changes,
        /// and that is what moves the anchor. The two-way default pushes drag results back to the
        /// bound source.
        /// </summary>
        public static readonly DependencyProperty TimeProperty = DependencyProperty.Register("Time", typeof (DateTime?), typeof (TimelineSelectionAnchor), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsParentArrange | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        static TimelineSelectionAnchor()
        {
            PopupUpdatePositionMethod = ReflectionHelpers.GetPrivateMethod(typeof (Popup), "UpdatePosition", BindingFlags.Default);

            DefaultStyleKeyProperty.OverrideMetadata(typeof (TimelineSelectionAnchor), new FrameworkPropertyMetadata(typeof (TimelineSelectionAnchor)));
        }

        public DataTemplate Icon
        {
            get
            {
                return (DataTemplate) GetValue(IconProperty);
            }
            set
            {
                SetValue(IconProperty, value);
            }
        }

        public DateTime? Time
        {
            get
            {
                return (DateTime?) GetValue(TimeProperty);
            }
            set
            {
                SetValue(TimeProperty, value);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (DesignerHelper.IsDesignMode)
            {
                return;
            }

            _toolTip = Template.GetByName<Popup>("PART_ToolTip", this);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // Only a single click starts a drag; the second press of a double click is ignored.
            if (e.ClickCount != 1)
                return;

            if (!CaptureMouse())
                return;

            _position = e.GetPosition(null);

            _toolTip.IsOpen = true;

            // Need to update popup position on time change until mouse is released
            LayoutUpdated += OnLayoutUpdated;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            ReleaseMouseCapture();
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);

            // This runs both for the explicit release on button up and for capture taken away by
            // the system, so all drag state is reset here.
            _position = null;

            _toolTip.IsOpen = false;

            LayoutUpdated -= OnLayoutUpdated;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (!_position.HasValue)
                return;

            var position = e.GetPosition(null);
            var delta = position.X - _position.Value.X;

            // _position only advances after a change is applied, so small moves add up until they
            // pass the system drag threshold.
            if (Math.Abs(delta) < SystemParameters.MinimumHorizontalDragDistance)
                return;

            var panel = (TimelineSelectionPanel) VisualParent;
            var time = Time;
            // Pixels are scaled by hours per pixel. A 24-hour range on a 480-pixel panel gives
            // 0.05 hours per pixel, so a 10-pixel drag shifts Time by 30 minutes. A null Time
            // stays null.
            var offset = TimeSpan.FromHours((panel.LastTime - panel.FirstTime).TotalHours / panel.ActualWidth * delta);
            var newTime = time != null ? time.Value + offset : (DateTime?) null;

            SetCurrentValue(TimeProperty, newTime);

            _position = position;
        }

        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            if (_toolTip == null)
                return;

            if (_toolTip.IsOpen)
                PopupUpdatePositionMethod.Invoke(_toolTip, null);
        }

        private Popup _toolTip;
        private Point? _position;

        private static readonly MethodInfo PopupUpdatePositionMethod;
    }
}
