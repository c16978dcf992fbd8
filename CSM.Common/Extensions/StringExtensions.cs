using System;

namespace CSM.Common.Extensions
{
    public static class StringExtensions
    {
        public static bool ContainsIgnoreCase(this string text, string value)
        {
            return text != null && value != null && text.IndexOf(value, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }
    }
}
