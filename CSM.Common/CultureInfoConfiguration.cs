using System.Globalization;
using System.Text;

namespace CSM.Common
{
    public static class CultureInfoConfiguration
    {
        /// <summary>
        /// The culture of the user's regional settings, with the user's own patterns, whatever
        /// culture the application forces on its threads.
        /// </summary>
        public static CultureInfo SystemCultureInfo
        {
            get
            {
                var name = new StringBuilder(NativeMethods.LOCALE_NAME_MAX_LENGTH);
                NativeMethods.GetUserDefaultLocaleName(name, name.Capacity);
                return new CultureInfo(name.ToString(), true);
            }
        }
    }
}
