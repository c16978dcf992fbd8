using System;
using System.Windows.Input;

namespace CSM.Common.Extensions
{
    public static class KeyExtensions
    {
        public static bool IsVerticalArrow(this Key key)
        {
            return key == Key.Up || key == Key.Down;
        }

        /// <summary>
        /// True for the digit keys of the main keyboard and of the number pad.
        /// </summary>
        public static bool IsNumeric(this Key key)
        {
            return (key >= Key.D0 && key <= Key.D9) || (key >= Key.NumPad0 && key <= Key.NumPad9);
        }

        /// <summary>
        /// The digit of a numeric key.
        /// </summary>
        public static int GetNumber(this Key key)
        {
            if (key >= Key.D0 && key <= Key.D9)
                return key - Key.D0;
            if (key >= Key.NumPad0 && key <= Key.NumPad9)
                return key - Key.NumPad0;
            throw new ArgumentOutOfRangeException(nameof(key), key, "Not a digit key.");
        }
    }
}
