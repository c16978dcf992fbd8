/*
 * Attachable behavior that marks Space and Return handled in a Button's PreviewKeyDown, so the
 * Button's own key handling does not act on them; other keys pass through.
 */
using System.Windows.Controls;
using System.Windows.Input;
using CSM.Common;

namespace CSM.Controls.Behaviors {
	public class DisableKeyboardActivation : AttachableBehavior<Button, DisableKeyboardActivation> {
		protected override void OnAttached() {
			base.OnAttached();
			AssociatedObject.PreviewKeyDown += OnButtonPreviewKeyDown;
		}

		protected override void OnDetaching() {
			AssociatedObject.PreviewKeyDown -= OnButtonPreviewKeyDown;
			base.OnDetaching();
		}

		private void OnButtonPreviewKeyDown(object sender, KeyEventArgs e) {
			switch (e.Key) {
				case Key.Space:
				case Key.Return:
					e.Handled = true;
					break;
			}
		}
	}
}
