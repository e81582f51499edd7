/*
 * Formats a DateTime in upper case, using a string parameter as the format or "MMMM dd yyyy"
 * otherwise, so month names come out in capitals; other values are returned unchanged.
 */
using System;
using Microsoft.Azure.NotificationHubs;

namespace CaldaVex.Misc
{
    public class DatetimeConverter : ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var format = "MMMM dd yyyy";
            if(parameter is string) format = (string)parameter;
            if(value is DateTime)
            {
                return ((DateTime)value).ToString(format).ToUpper();
            }
            return value;
        }
    }
}
