/*
 * Extends TextBox for searching with a label text and brush, a loading flag, and a read-only
 * HasText flag. Each text change re-coerces HasText, and the coerce callback derives it from Text.
 * Both Escape and an optional clear button from the template empty the text with SetCurrentValue,
 * which keeps any binding on Text in place.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CSM.Controls
{
    public class SearchTextBox : TextBox
    {
        public static DependencyProperty LabelTextProperty = DependencyProperty.Register("LabelText", typeof(string), typeof(SearchTextBox));
        public static DependencyProperty LabelTextBrushProperty = DependencyProperty.Register("LabelTextBrush", typeof(Brush), typeof(SearchTextBox));

        /// <summary>
        /// Defaults to false. Each CoerceValue call recomputes it from Text, so typing "a" gives
        /// true and clearing the text gives false again.
        /// </summary>
        private static readonly DependencyPropertyKey HasTextPropertyKey = DependencyProperty.RegisterReadOnly("HasText", typeof(bool), typeof(SearchTextBox), new PropertyMetadata(false, null, OnHasTextCoerce));
        public static DependencyProperty HasTextProperty = HasTextPropertyKey.DependencyProperty;

        public static readonly DependencyProperty IsLoadingProperty = DependencyProperty.Register("IsLoading", typeof(bool), typeof(SearchTextBox));

        static SearchTextBox()
        {
            // Uses this type as the default style key, so the theme style for SearchTextBox and
            // its template are applied instead of the TextBox style.
            FrameworkElement.DefaultStyleKeyProperty
                .OverrideMetadata(typeof(SearchTextBox),
                new FrameworkPropertyMetadata(typeof(SearchTextBox)));
        }

        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
            set { SetValue(IsLoadingProperty, value); }
        }

        public string LabelText
        {
            get { return (string)GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }

        public Brush LabelTextBrush
        {
            get { return (Brush)GetValue(LabelTextBrushProperty); }
            set { SetValue(LabelTextBrushProperty, value); }
        }

        public bool HasText
        {
            get { return (bool)GetValue(HasTextProperty); }
            private set { SetValue(HasTextPropertyKey, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The clear button is optional. A template without PART_ClearButton simply offers no
            // clear button.
            Button clearButton = GetTemplateChild("PART_ClearButton") as Button;
            if (clearButton != null)
            {
                clearButton.Click += ClearButton_Click;
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            CoerceValue(HasTextPropertyKey.DependencyProperty);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Escape empties the text and skips the base TextBox key handling. Every other key
            // goes to the base handler.
            if (e.Key == Key.Escape)
            {
                SetCurrentValue(TextProperty, string.Empty);
            }
            else
            {
                base.OnKeyDown(e);
            }
        }

        private static object OnHasTextCoerce(DependencyObject d, object baseValue)
        {
            // The result ignores baseValue and depends only on Text, so both null and empty text
            // give false.
            return !string.IsNullOrEmpty(((SearchTextBox)d).Text);
        }

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            SetCurrentValue(TextProperty, string.Empty);
        }
    }
}
