/*
 * Converts text back into a double when it parses, so "3.5" gives 3.5; input that is not text or
 * does not parse is returned as it came.
 */
using System;
using Microsoft.Azure.NotificationHubs;

namespace CaldaVex.Misc
{
    public partial class DoubleConverter : ODConverterAbs
    {
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double returnedDouble;
            if(double.TryParse(value as string, out returnedDouble))
            {
                return returnedDouble;
            }
            return value;
        }
    }
}
