/*
 * Shows an enum value as text and fills a two-part tooltip for it. Setting Value runs
 * OnValueChanged, which writes Text, ToolTipTitle and ToolTipDescription, and records in
 * _alwaysShowToolTip whether the value has a DisplayAttribute description. When the tooltip is
 * about to open, OnToolTipOpening always lets it through for described values. For other values it
 * shows the tooltip only when the text is wider than the space inside the padding. Non-enum
 * values, null included, clear all three strings.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CSM.Common.Extensions;
using CSM.Controls.Converters;
using CSM.Shared.Helpers;

namespace CSM.Controls
{
    /// <summary>
    /// Отображатель значений перечислений.
    /// </summary>
    public class EnumTextBlock : TextBlock
    {
        /// <summary>
        /// Отображаемое значение.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register
        (
            nameof(Value),
            typeof(object),
            typeof(EnumTextBlock),
            new FrameworkPropertyMetadata(null, OnValueChanged)
        );

        /// <summary>
        /// Заголовок всплывающего окна.
        /// </summary>
        public static readonly DependencyProperty ToolTipTitleProperty = DependencyProperty.Register
        (
            nameof(ToolTipTitle),
            typeof(string),
            typeof(EnumTextBlock),
            new FrameworkPropertyMetadata(null)
        );

        /// <summary>
        /// Описание всплывающего окна.
        /// </summary>
        public static readonly DependencyProperty ToolTipDescriptionProperty = DependencyProperty.Register
        (
            nameof(ToolTipDescription),
            typeof(string),
            typeof(EnumTextBlock),
            new FrameworkPropertyMetadata(null)
        );

        static EnumTextBlock()
        {
            // Points the default style key at this type so a style keyed to EnumTextBlock applies
            // instead of the TextBlock style.
            DefaultStyleKeyProperty.OverrideMetadata
            (
                typeof(EnumTextBlock),
                new FrameworkPropertyMetadata(typeof(EnumTextBlock))
            );
        }

        /// <summary>
        /// Отображаемое значение.
        /// </summary>
        public
            object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Static callback from ValueProperty metadata; it forwards the change to the instance
        /// handler of the element that changed.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((EnumTextBlock)d).OnValueChanged(e);
        }

        /// <summary>
        /// Заголовок всплывающего окна.
        /// </summary>
        public string ToolTipTitle
        {
            get { return (string)GetValue(ToolTipTitleProperty); }
            set { SetValue(ToolTipTitleProperty, value); }
        }

        /// <summary>
        /// Описание всплывающего окна.
        /// </summary>
        public string ToolTipDescription
        {
            get { return (string)GetValue(ToolTipDescriptionProperty); }
            set { SetValue(ToolTipDescriptionProperty, value); }
        }

        /// <summary>
        /// Passes the DisplayAttribute description through ProductInformation.Replace. Without the
        /// attribute it returns an empty string, which the caller treats as having no description.
        /// </summary>
        private string GetDescription(Enum value)
        {
            var attr = value.GetAttribute<DisplayAttribute>();
            if (attr == null)
                return string.Empty;

            return ProductInformation.Replace(attr.GetDescription());
        }

        private void OnValueChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is Enum)
            {
                var value = EnumToStringConverter.Convert((Enum)e.NewValue);
                // SetCurrentValue changes the effective value without replacing any binding set on
                // Text or the tooltip properties.
                SetCurrentValue(TextProperty, value);

                // Определяем описание для характеристики
                var description = GetDescription((Enum)e.NewValue);
                // Without a description, the converted text becomes the tooltip body under an
                // empty title, and the tooltip appears only if the text is clipped. With a
                // description, the text becomes the title, the description becomes the body, and
                // the tooltip always appears.
                if (string.IsNullOrEmpty(description))
                {
                    SetCurrentValue(ToolTipTitleProperty, string.Empty);
                    SetCurrentValue(ToolTipDescriptionProperty, value);
                    _alwaysShowToolTip = false;
                }
                else
                {
                    SetCurrentValue(ToolTipTitleProperty, value);
                    SetCurrentValue(ToolTipDescriptionProperty, description);
                    _alwaysShowToolTip = true;
                }
            }
            else
            {
                SetCurrentValue(TextProperty, string.Empty);
                SetCurrentValue(ToolTipTitleProperty, string.Empty);
                SetCurrentValue(ToolTipDescriptionProperty, string.Empty);
                _alwaysShowToolTip = false;
            }
        }

        /// <summary>
        /// Written only by OnValueChanged and read by OnToolTipOpening. It is true while the
        /// current value has a non-empty description.
        /// </summary>
        private bool _alwaysShowToolTip;

        /// <inheritdoc/>
        protected override void OnToolTipOpening(ToolTipEventArgs e)
        {
            // Returning without setting Handled lets the tooltip open.
            if (_alwaysShowToolTip)
                return; // всегда показываем подсказку для описанных значений

            // Проверяем целесообразность показа подсказки во всех остальных случаях
            var width = new FormattedText
            (
                Text,
                CultureInfo.CurrentCulture,
                FlowDirection,
                new Typeface(FontFamily, FontStyle, FontWeight, FontStretch),
                FontSize,
                Foreground,
                this.GetPixelsPerDip()
            ).Width;

            // Example: with ActualWidth 110 and padding of 5 on each side, text 120 wide exceeds
            // the available 100 and the tooltip opens. Text 90 wide fits, so the event is marked
            // handled and the tooltip is suppressed.
            var putToolTip = width > ActualWidth - Padding.Left - Padding.Right;
            e.Handled = !putToolTip;
        }
    }
}
