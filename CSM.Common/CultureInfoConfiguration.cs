using System.Globalization;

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
            get { return new CultureInfo(NativeMethods.GetUserDefaultLCID(), true); }
        }
    }
}
