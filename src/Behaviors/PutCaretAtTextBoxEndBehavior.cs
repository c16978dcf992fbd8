/*
 * Moves a TextBox's caret to the end of its text. It does this on each focus while text is
 * present, and, if focus came while the box was empty, on the first text change after that.
 * Attached to any element other than a TextBox, it does nothing.
 */
using System.Windows;
using System.Windows.Controls;

using CSM.Common;

namespace CSM.Controls.Behaviors
{
	/// <summary>
	/// Put the caret at the end of text box's text.
	/// </summary>
	public class PutCaretAtTextBoxEndBehavior : AttachableBehavior<UIElement, PutCaretAtTextBoxEndBehavior>
	{
		private TextBox _textBox;
		private bool _isFocused;
		private bool _isCaretInitialized;

		protected override void OnAttached()
		{
			base.OnAttached();

			_textBox = AssociatedObject as TextBox;

			if (_textBox == null)
			{
				return;
			}

			_textBox.GotFocus += OnTextBoxGotFocus;
			_textBox.TextChanged += OnTextBoxTextChanged;
		}

		protected override void OnDetaching()
		{
			if (_textBox == null)
			{
				return;
			}

			_textBox.GotFocus -= OnTextBoxGotFocus;
			_textBox.TextChanged -= OnTextBoxTextChanged;
			base.OnDetaching();
		}

		private void OnTextBoxGotFocus(object sender, RoutedEventArgs routedEventArgs)
		{
			_isFocused = true;

			if (_textBox.Text.Length > 0)
			{
				_textBox.CaretIndex = _textBox.Text.Length;
				_isCaretInitialized = true;
			}
		}

		private void OnTextBoxTextChanged(object sender, RoutedEventArgs routedEventArgs)
		{
			// A text change moves the caret only when focus arrived while the box was empty and
			// the caret has not been placed yet. Once the caret is placed, later typing is left
			// alone.
			if (!_isFocused || _isCaretInitialized || _textBox.Text.Length == 0)
			{
				return;
			}

			_textBox.CaretIndex = _textBox.Text.Length;
			_isCaretInitialized = true;
		}
	}
}
