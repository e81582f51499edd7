/*
 * Negates a bound bool, while ConvertBack parses a string instead of negating.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace CaldaVex.Misc
{
    public class InverseBoolConverter : ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and non-bool values throw rather than getting a default.
            if (!(value is bool))
                throw new InvalidOperationException("The target must be a boolean");

            return !(bool)value;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Accepts "true" or "false" in any letter case and returns the parsed value as it is;
            // a bool or any other input comes back unchanged.
            if (Boolean.TryParse(value as string, out bool boolResult))
            {
                return boolResult;
            }
            return value;
        }

    }
}
