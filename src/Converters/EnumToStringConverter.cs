using System;
using System.ComponentModel.DataAnnotations;
using CSM.Common.Extensions;

namespace CSM.Controls.Converters
{
    public static class EnumToStringConverter
    {
        /// <summary>
        /// The display name of the enum member (DisplayAttribute's Name), else its name.
        /// </summary>
        public static string Convert(Enum value)
        {
            return value.GetAttribute<DisplayAttribute>()?.GetName() ?? value.ToString();
        }
    }
}
