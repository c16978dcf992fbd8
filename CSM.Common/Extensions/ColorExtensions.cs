using System.Linq;
using System.Reflection;
using System.Windows.Media;

namespace CSM.Common.Extensions
{
    public static class ColorExtensions
    {
        /// <summary>
        /// The name of the known colour, such as "Red"; for another colour its hex text, such as
        /// "#FF102030", when hexIfUnknown is true, else an empty string.
        /// </summary>
        public static string GetColorName(this Color color, bool hexIfUnknown)
        {
            var known = typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(p => (Color)p.GetValue(null) == color);
            if (known != null)
                return known.Name;
            return hexIfUnknown ? color.ToString() : string.Empty;
        }
    }
}
