/*
 * A Button subclass that carries spinner colours, text and icon settings as dependency properties
 * for its template to bind to. Its static constructor points it at a style keyed on SpinnerButton
 * instead of Button's. The only behaviour in code is OnSpinnerBrushChanged, which copies a new
 * SpinnerBrush onto an Icon named PART_SpinningIcon found below the button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CSM.Common.Extensions;
using CSM.Theme;

namespace CSM.Controls
{
    /// <summary>
    /// Declares the named template parts a style is expected to supply. This class never looks
    /// these names up itself.
    /// </summary>
    [TemplatePart(Name = "PART_Icon", Type = typeof(Icon))]
    [TemplatePart(Name = "PART_Text", Type = typeof(TextBlock))]
    public class SpinnerButton : Button
    {
        /// <summary>
        /// Only this brush has a change callback. WPF does not run it for the Yellow default, so
        /// the icon's foreground is touched only when a value is set that differs from the previous
        /// one.
        /// </summary>
        public static readonly DependencyProperty SpinnerBrushProperty =
            DependencyProperty.Register("SpinnerBrush", typeof(Brush), typeof(SpinnerButton), new UIPropertyMetadata(Brushes.Yellow, OnSpinnerBrushChanged));
        
        public static readonly DependencyProperty MouseOverButtonBrushProperty =
            DependencyProperty.Register("MouseOverButtonBrush", typeof(Brush), typeof(SpinnerButton), new UIPropertyMetadata(Brushes.Yellow));

        /// <summary>
        /// Separate brush for the disabled state, dark gray by default.
        /// </summary>
        public static readonly DependencyProperty SpinnerDisabledBrushProperty =
            DependencyProperty.Register("SpinnerDisabledBrush", typeof(Brush), typeof(SpinnerButton), new UIPropertyMetadata(Brushes.DarkGray));

        /// <summary>
        /// Defaults to an empty string rather than null.
        /// </summary>
        public static readonly DependencyProperty ButtonTextProperty =
            DependencyProperty.Register("ButtonText", typeof(string), typeof(SpinnerButton), new UIPropertyMetadata(""));
        
        public static readonly DependencyProperty ButtonIconProperty =
            DependencyProperty.Register("ButtonIcon", typeof(object), typeof(SpinnerButton));

        public static readonly DependencyProperty ButtonIconMarginProperty =
            DependencyProperty.Register("ButtonIconMargin", typeof(Thickness), typeof(SpinnerButton));

        public static readonly DependencyProperty ButtonIconTemplateProperty =
            DependencyProperty.Register("ButtonIconTemplate", typeof(DataTemplate), typeof(SpinnerButton));

        /// <summary>
        /// With no metadata given, width and height default to 0. Likewise, the margin defaults to
        /// a zero Thickness and the icon and template default to null.
        /// </summary>
        public static readonly DependencyProperty ButtonIconWidthProperty =
            DependencyProperty.Register("ButtonIconWidth", typeof(int), typeof(SpinnerButton));

        public static readonly DependencyProperty ButtonIconHeightProperty =
            DependencyProperty.Register("ButtonIconHeight", typeof(int), typeof(SpinnerButton));

        /// <summary>
        /// Collapsed by default, so the text stays hidden until a caller makes it visible.
        /// </summary>
        public static readonly DependencyProperty TextVisibilityProperty =
            DependencyProperty.Register("TextVisibility", typeof(Visibility), typeof(SpinnerButton),
                                        new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Without this override, the control would resolve Button's default style instead of one
        /// keyed on SpinnerButton.
        /// </summary>
        static SpinnerButton()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SpinnerButton), new FrameworkPropertyMetadata(typeof(SpinnerButton)));
        }

        #region Parameters

        public Brush SpinnerBrush
        {
            get { return (Brush)this.GetValue(SpinnerBrushProperty); }
            set { this.SetValue(SpinnerBrushProperty, value); }
        }

        public Brush MouseOverButtonBrush
        {
            get { return (Brush)this.GetValue(MouseOverButtonBrushProperty); }
            set { this.SetValue(MouseOverButtonBrushProperty, value); }
        }

        public Brush SpinnerDisabledBrush
        {
            get { return (Brush)this.GetValue(SpinnerDisabledBrushProperty); }
            set { this.SetValue(SpinnerDisabledBrushProperty, value); }
        }

        public string ButtonText
        {
            get { return (string)this.GetValue(ButtonTextProperty); }
            set { this.SetValue(ButtonTextProperty, value); }
        }

        public object ButtonIcon
        {
            get { return this.GetValue(ButtonIconProperty); }
            set { this.SetValue(ButtonIconProperty, value); }
        }

        public Thickness ButtonIconMargin
        {
            get { return (Thickness)this.GetValue(ButtonIconMarginProperty); }
            set { this.SetValue(ButtonIconMarginProperty, value); }
        }

        public DataTemplate ButtonIconTemplate
        {
            get { return (DataTemplate)this.GetValue(ButtonIconTemplateProperty); }
            set { this.SetValue(ButtonIconTemplateProperty, value); }
        }

        public int ButtonIconWidth
        {
            get { return (int)this.GetValue(ButtonIconWidthProperty); }
            set { this.SetValue(ButtonIconWidthProperty, value); }
        }

        public int ButtonIconHeight
        {
            get { return (int)this.GetValue(ButtonIconHeightProperty); }
            set { this.SetValue(ButtonIconHeightProperty, value); }
        }

        public Visibility TextVisibility
        {
            get { return (Visibility)this.GetValue(TextVisibilityProperty); }
            set { this.SetValue(TextVisibilityProperty, value); }
        }

        #endregion

        /// <summary>
        /// Casts the source back to the button and ignores any other source type. The FindChild
        /// extension then looks for an Icon named PART_SpinningIcon. When none is found, the change
        /// is dropped and is not applied again later.
        /// </summary>
        private static void OnSpinnerBrushChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            SpinnerButton button = source as SpinnerButton;
            if (button == null)
                return;
            Icon spinningIcon = button.FindChild<Icon>("PART_SpinningIcon");
            if (spinningIcon != null)
            {
                // The new brush is cast without a null check, so setting SpinnerBrush to null
                // clears the icon's foreground.
                spinningIcon.Foreground = (Brush)e.NewValue;                
            }
        }        
    }
}
