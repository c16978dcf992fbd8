/*
 * A user control pairing a masked text box with a popup of mask items. Clicking an item inserts
 * its MaskPart at the caret, replacing any selection. A toggle button opens the popup, and opening
 * moves focus into the popup. Closing returns focus to the text box and unchecks the toggle. Text
 * is written through the MaskedText dependency property, which binds two-way by default.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace CSM.Controls
{
    /// <summary>
    /// Interaction logic for MaskedTextBoxWithOptionsPopup.xaml
    /// </summary>
    public partial class MaskedTextBoxWithOptionsPopup : UserControl
    {
        public MaskedTextBoxWithOptionsPopup()
        {
            this.InitializeComponent();
        }

        static void IsValidMaskedTextCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        static void MaskedItemListCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public IList<IMaskedItem> MaskedItemList
        {
            get { return (IList<IMaskedItem>)GetValue(MaskedItemListProperty); }
            set { SetValue(MaskedItemListProperty, value); }
        }

        public string MaskedText
        {
            get { return (string)GetValue(MaskedTextProperty); }
            set { SetValue(MaskedTextProperty, value); }
        }
        public bool IsValidMaskedText
        {
            get { return (bool)GetValue(IsValidMaskedTextProperty); }
            set { SetValue(IsValidMaskedTextProperty, value); }
        }

        /// <summary>
        /// Inherits lets elements below this control in the tree pick up the value unless they set
        /// their own.
        /// </summary>
        public static readonly DependencyProperty MaskedTextProperty =
            DependencyProperty.Register("MaskedText", typeof(string), typeof(MaskedTextBoxWithOptionsPopup),
                new FrameworkPropertyMetadata(default(string), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty MaskedItemListProperty =
            DependencyProperty.Register("MaskedItemList", typeof(IList<IMaskedItem>), typeof(MaskedTextBoxWithOptionsPopup),
                            new FrameworkPropertyMetadata(default(IList<IMaskedItem>), MaskedItemListCallBack));

        public static readonly DependencyProperty IsValidMaskedTextProperty =
            DependencyProperty.Register("IsValidMaskedText", typeof(bool),
            typeof(MaskedTextBoxWithOptionsPopup),
            new FrameworkPropertyMetadata(true, IsValidMaskedTextCallBack));
        /// <summary>
        /// Runs on every close, so the toggle is unchecked however the popup was dismissed, and
        /// typing can resume in the text box.
        /// </summary>
        private void MaskElementsPopup_Closed(object sender, System.EventArgs e)
        {
            this.MaskedTextBox.Focus();
            ShowMaskElementsButton.IsChecked = false;
        }

        private void MaskElementsPopup_Opened(object sender, System.EventArgs e)
        {
            this.popupContainer.Focus();
        }

        /// <summary>
        /// When focus leaves the text box for the toggle button, the routed LostFocus is marked
        /// handled so that ancestors do not react to it. Focus loss to any other element routes
        /// normally.
        /// </summary>
        private void MaskedTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (Equals(Keyboard.FocusedElement, this.ShowMaskElementsButton))
                e.Handled = true;
        }

        private void ShowMaskElementsButton_Click(object sender, RoutedEventArgs e)
        {
            MaskElementsPopup.IsOpen = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // CommandParameter carries the clicked mask item; a parameter that is not an
            // IMaskedItem is ignored.
            var maskedPartItem = ((Button)sender).CommandParameter as IMaskedItem;
            if (maskedPartItem == null)
                return;

            InsertText(maskedPartItem.MaskPart);
        }

        /// <summary>
        /// Replaces the current selection with text and puts the caret right after it. For example,
        /// Text "abcdef" with SelectionStart 2, SelectionLength 2 and text "XY" gives "abXYef" with
        /// the caret at 4. A null text leaves everything unchanged and the popup open.
        /// </summary>
        private void InsertText(string text)
        {
            var textbox = MaskedTextBox;
            if (text == null)
                return;

            // Both slices and the caret position are computed from the text box's current text
            // before MaskedText is assigned.
            var preText = textbox.Text.Substring(0, textbox.SelectionStart);
            var postText = textbox.Text.Substring(textbox.SelectionStart + textbox.SelectionLength);
            var caretpos = textbox.SelectionStart + text.Length;
            MaskedText = string.Format("{0}{1}{2}", preText, text, postText);
            textbox.SelectionStart = caretpos;
            textbox.SelectionLength = 0;

            // If the popup was open, closing raises the Closed handler above, which refocuses the
            // text box and unchecks the toggle.
            MaskElementsPopup.IsOpen = false;
        }
    }
}
