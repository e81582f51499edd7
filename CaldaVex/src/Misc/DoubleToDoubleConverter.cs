/*
 * Multiplies a double, or a numeric string, by an optional factor given as the converter
 * parameter. Null and other types pass through unchanged.
 */
using System;
using Xamarin.Forms;

namespace CaldaVex.Misc
{
    /// <summary>
    /// Converts Negative Sales in Discount reporting into positive cost
    /// </summary>
    public class DoubleToDoubleConverter : ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is null)
            {
                return value;
            }
            Type type = value.GetType();
            if (type != typeof(string) && type != typeof(double) &&  type != typeof(double?))
            {
                return value;
            }
            double multiplier = 1;
            double newResult;
            // The factor defaults to 1 and must be given as a string; for example, parameter "-1"
            // turns -12.5 into 12.5.
            if (Double.TryParse(parameter as string, out newResult))
            {
                multiplier = newResult;
            }

            if (value is double doubleValue)
            {
                return doubleValue * multiplier;
            }

            // A numeric string comes back as a double, so "4.5" with parameter "2" gives 9.0; a
            // non-numeric string is returned as it came.
            if (Double.TryParse(value as string, out newResult))
            {
                return newResult * multiplier;
            }
            return value;
        }

    }
}
