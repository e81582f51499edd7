/*
 * Formats a phone string as "(xxx) xxx-xxxx"; null and non-string values give an empty string.
 */
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace CaldaVex.Misc
{
    public class PhoneNumberToDisplayConverter :ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(value as string == null)
            {
                return "";
            }

            var number = value as string;
            // Every "+1" is removed, wherever it occurs, before the digits are pulled out.
            number = number.Replace("+1", "");
            var cleaned = Regex.Replace(number, @"[^0-9]+", "");
            // With fewer than six digits, the input comes back with "+1" removed but its other
            // characters kept.
            if (cleaned.Length < 6)
            {
                return number;
            }
            // Example: "+1 503-555-0123" leaves the digits 5035550123 and becomes "(503)
            // 555-0123"; any extra digits all go after the dash.
            return String.Format("({0}) {1}-{2}", cleaned.Substring(0, 3), cleaned.Substring(3, 3), cleaned.Substring(6));
        }

      
    }
}
