/*
 * Shows the block's own text as a tooltip only when that text is wider than the space inside its
 * padding: Text is bound to ToolTip on initialization, and each tooltip opening is cancelled if
 * the text fits.
 */
using CSM.Common.Extensions;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace CSM.Controls
{
  /// <summary>
  /// Trimmed Text Block
  /// </summary>
  public class TrimmedTextBlock : TextBlock
  {
    /// <summary>
    /// Static Constructor
    /// </summary>
    static TrimmedTextBlock()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(TrimmedTextBlock), new FrameworkPropertyMetadata(typeof(TrimmedTextBlock)));
    }

    /// <summary>
    /// On Initialized
    /// </summary>
    /// <param name="e"></param>
    protected override void OnInitialized(EventArgs e)
    {
      // Binding to itself keeps the tooltip content in step with later Text changes.
      var binding = new Binding { Path = new PropertyPath(TextProperty), Source = this };
      SetBinding(ToolTipProperty, binding);
      base.OnInitialized(e);
    }

    /// <summary>
    /// On Tool Tip Opening
    /// </summary>
    /// <param name="e">Tool Tip Event Args</param>
    protected override void OnToolTipOpening(ToolTipEventArgs e)
    {
      var formattedText = new FormattedText(
        Text,
        CultureInfo.CurrentCulture,
        FlowDirection,
        new Typeface(FontFamily, FontStyle, FontWeight, FontStretch),
        FontSize,
        Foreground,
        this.GetPixelsPerDip());
      // For example, text 120 wide in an ActualWidth of 110 with padding 5 and 5 leaves 100, so it
      // counts as trimmed.
      var isTrimmed = formattedText.Width > ActualWidth - Padding.Left - Padding.Right;
      // A handled event stops the tooltip from opening.
      e.Handled = !isTrimmed;
    }
  }
}
