using System;
using System.Linq;
using Microsoft.Azure.NotificationHubs;

namespace CaldaVex.Misc
{
    /// <summary>
    /// True when the enum's name appears in a pipe-separated parameter, such as "Open|Pending".
    /// </summary>
    public class EnumIsInListConverter : ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string valueString;
            if(value == null || parameter == null || (valueString = parameter as string) == null || !(value is Enum)) return null;

            var csvValues = valueString.Split('|').ToList();

            // Matching is exact and case-sensitive, and spaces around names are not trimmed.
            return csvValues.Contains(value.ToString());
        }
    }
}
