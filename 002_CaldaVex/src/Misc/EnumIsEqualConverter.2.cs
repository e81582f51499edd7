using System;
using Microsoft.Azure.NotificationHubs;

namespace CaldaVex.Misc
{
    /// <summary>
    /// True when the enum's name equals the parameter text; the comparison is by name, not by
    /// numeric value.
    /// </summary>
    public class EnumIsEqualConverter : ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Enum mainEnum;
            // Null is returned, not false, when either side is missing or the value is not an
            // enum.
            if(value == null || parameter == null || (mainEnum = value as Enum) == null) return null;
            return mainEnum.ToString() == parameter.ToString();
        }
    }
}
