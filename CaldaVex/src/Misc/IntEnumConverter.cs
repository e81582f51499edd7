/*
 * Maps an enum value to its int and an int back to the enum type the binding asks for; any other
 * input gives the int 0 in both directions.
 */
using System;
using Microsoft.Azure.NotificationHubs;

namespace CaldaVex.Misc
{
    public class IntEnumConverter : ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(value is Enum)
            {
                // Unboxing a boxed enum to int succeeds only when the enum's underlying type is
                // int; other underlying types throw InvalidCastException.
                return (int)value;
            }
            return 0;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(value is int)
            {
                return Enum.ToObject(targetType, value);
            }
            return 0;
        }
    }
}
