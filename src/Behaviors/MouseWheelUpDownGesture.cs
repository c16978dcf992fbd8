/*
 * Mouse gesture that matches wheel movement in one direction, optionally with modifier keys, so an
 * input binding can react to, for example, Ctrl with the wheel turned up. The base gesture is
 * built for the WheelClick action. Matches first lets the base class check the action and the
 * modifiers, then requires a wheel event and compares the sign of its Delta with Direction. Each
 * static property returns a new instance preset to one modifier set and one direction.
 */
using System.Windows.Input;

namespace CSM.Controls.Behaviors
{
	/// <summary>
	/// Possible to set mouse gestures like 'Ctrl+WheelUp' or 'Shift+Wheeldown'.
	/// </summary>
	public class MouseWheelUpDownGesture : MouseGesture
	{
		/// <summary>
		/// None matches only a zero Delta, while Up and Down match a positive and a negative Delta
		/// respectively.
		/// </summary>
		public enum WheelDirection
		{
			None,
			Up,
			Down
		}

		public WheelDirection Direction { get; set; }

		/// <summary>
		/// Each of these properties builds a new gesture on every read, so callers never share or
		/// change a common instance.
		/// </summary>
		public static MouseWheelUpDownGesture Up
		{
			get { return new MouseWheelUpDownGesture {Direction = WheelDirection.Up}; }
		}

		public static MouseWheelUpDownGesture Down
		{
			get {return new MouseWheelUpDownGesture() { Direction = WheelDirection.Down }; }
		}

		public static MouseWheelUpDownGesture CtrlUp
		{
			// Ctrl+
			get {return new MouseWheelUpDownGesture(ModifierKeys.Control) { Direction = WheelDirection.Up }; }
		}

		public static MouseWheelUpDownGesture CtrlDown
		{
			// Ctrl+
			get { return new MouseWheelUpDownGesture(ModifierKeys.Control) { Direction = WheelDirection.Down }; }
		}

		public static MouseWheelUpDownGesture AltUp
		{
			// Alt+
			get {return new MouseWheelUpDownGesture(ModifierKeys.Alt) { Direction = WheelDirection.Up }; }
		}

		public static MouseWheelUpDownGesture AltDown
		{
			// Alt+
			get { return new MouseWheelUpDownGesture(ModifierKeys.Alt) { Direction = WheelDirection.Down }; }
		}

		public static MouseWheelUpDownGesture ShiftUp
		{
			// Shift+
			get {return new MouseWheelUpDownGesture(ModifierKeys.Shift) { Direction = WheelDirection.Up }; }
		}

		public static MouseWheelUpDownGesture ShiftDown
		{
			// Shift+
			get { return new MouseWheelUpDownGesture(ModifierKeys.Shift) { Direction = WheelDirection.Down }; }
		}

		public static MouseWheelUpDownGesture CtrlShiftUp
		{
			// Ctrl+Shift+
			get { return new MouseWheelUpDownGesture(ModifierKeys.Control | ModifierKeys.Shift) { Direction = WheelDirection.Up }; }
		}

		public static MouseWheelUpDownGesture CtrlShiftDown
		{
			// Ctrl+Shift+
			get { return new MouseWheelUpDownGesture(ModifierKeys.Control | ModifierKeys.Shift) { Direction = WheelDirection.Down }; }
		}

		public static MouseWheelUpDownGesture CtrlAltUp
		{
			// Ctrl+Alt+
			get { return new MouseWheelUpDownGesture(ModifierKeys.Alt | ModifierKeys.Control) { Direction = WheelDirection.Up }; }
		}

		public static MouseWheelUpDownGesture CtrlAltDown
		{
			// Ctrl+Alt+
			get { return new MouseWheelUpDownGesture(ModifierKeys.Alt | ModifierKeys.Control) { Direction = WheelDirection.Down }; }
		}

		public static MouseWheelUpDownGesture ShiftAltUp
		{
			// Shift+Alt+
			get { return new MouseWheelUpDownGesture(ModifierKeys.Alt | ModifierKeys.Shift) { Direction = WheelDirection.Up }; }
		}

		public static MouseWheelUpDownGesture ShiftAltDown
		{
			// Shift+Alt+
			get { return new MouseWheelUpDownGesture(ModifierKeys.Alt | ModifierKeys.Shift) { Direction = WheelDirection.Down }; }
		}

		public static MouseWheelUpDownGesture CtrlShiftAltUp
		{
			// Ctrl+Shift+Alt+
			get { return new MouseWheelUpDownGesture(ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift) { Direction = WheelDirection.Up }; }
		}

		public static MouseWheelUpDownGesture CtrlShiftAltDown
		{
			// Ctrl+Shift+Alt+
			get { return new MouseWheelUpDownGesture(ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift) { Direction = WheelDirection.Down }; }
		}

		public MouseWheelUpDownGesture()
			: base(MouseAction.WheelClick)
		{
		}

		/// <summary>
		/// The base check compares the held modifiers with these exactly, so a Ctrl gesture does
		/// not match while Ctrl and Shift are both held.
		/// </summary>
		public MouseWheelUpDownGesture(ModifierKeys modifiers)
			: base(MouseAction.WheelClick, modifiers)
		{
		}


		public override bool Matches(object targetElement, InputEventArgs inputEventArgs)
		{
			// The base class rejects events whose mouse action or modifier keys differ from the
			// gesture's.
			if (!base.Matches(targetElement, inputEventArgs))
				return false;

			// Only wheel events carry the Delta that the direction test needs.
			if (!(inputEventArgs is MouseWheelEventArgs))
				return false;

			var mwea = (MouseWheelEventArgs) inputEventArgs;
			switch (Direction)
			{
				case WheelDirection.None:
					// Example: Delta 120 matches Up, Delta -120 matches Down, and neither of them
					// matches None.
					return mwea.Delta == 0;
				case WheelDirection.Up:
					return mwea.Delta > 0;
				case WheelDirection.Down:
					return mwea.Delta < 0;
				// A Direction value outside the three named ones never matches.
				default:
					return false;
			}
		}
	}
}
