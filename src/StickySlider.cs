using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace CSM.Controls
{
    /// <summary>
    /// A slider that returns to DefaultValue after each thumb drag when AutoReset is set.
    /// </summary>
    public class StickySlider : SliderEx
    {
        /// <summary>
        /// Autoreset.
        /// </summary>
        public static readonly DependencyProperty AutoResetProperty;
        /// <summary>
        /// Default value.
        /// </summary>
        public static readonly DependencyProperty DefaultValueProperty;
        /// <summary>
        /// Mouse over brush.
        /// </summary>
        public static readonly DependencyProperty HoverBrushProperty;

        /// <summary>
        /// Инициализирует класс <see cref="StickySlider"/> класс.
        /// </summary>
        static StickySlider()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StickySlider),
                new FrameworkPropertyMetadata(typeof(StickySlider)));
            AutoResetProperty = DependencyProperty.Register(
                "AutoReset",
                typeof(bool),
                typeof(StickySlider),
                new FrameworkPropertyMetadata(false));
            DefaultValueProperty = DependencyProperty.Register(
                "DefaultValue",
                typeof(double),
                typeof(StickySlider),
                new FrameworkPropertyMetadata(0.0)
            );
            // AffectsRender makes a brush change redraw the control. The default is opaque white.
            HoverBrushProperty =
                DependencyProperty.Register("HoverBrush",
                    typeof(SolidColorBrush), typeof(StickySlider),
                        new FrameworkPropertyMetadata(new SolidColorBrush(Colors.White),
                            FrameworkPropertyMetadataOptions.AffectsRender));
        }

        /// <summary>
        /// Gets or sets the default value.
        /// </summary>
        /// <value>
        /// The default value.
        /// </value>
        public double DefaultValue
        {
            get { return (double)GetValue(DefaultValueProperty); }
            set { SetValue(DefaultValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the autoreset.
        /// </summary>
        /// <value>
        /// The autoreset.
        /// </value>
        public bool AutoReset
        {
            get { return (bool)GetValue(AutoResetProperty); }
            set { SetValue(AutoResetProperty, value); }
        }

        /// <summary>
        /// Gets or sets the hover brush.
        /// </summary>
        /// <value>
        /// The hover brush.
        /// </value>
        public SolidColorBrush HoverBrush
        {
            get { return (SolidColorBrush)GetValue(HoverBrushProperty); }
            set { SetValue(HoverBrushProperty, value); }
        }

        /// <summary>
        /// Invoked when the thumb drag is completed; resets the value to
        /// <see cref="DefaultValue"/> when <see cref="AutoReset"/> is set.
        /// </summary>
        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            // Base handling sees the dragged value first, so one drag changes Value twice when
            // AutoReset is on.
            base.OnThumbDragCompleted(e);
            if (AutoReset)
            {
                // Only thumb drags reset. Track clicks and keyboard changes keep their value.
                // RangeBase clamps a DefaultValue outside Minimum..Maximum, and SetCurrentValue
                // keeps any binding on Value.
                SetCurrentValue(RangeBase.ValueProperty, DefaultValue);
            }
        }
    }
}
