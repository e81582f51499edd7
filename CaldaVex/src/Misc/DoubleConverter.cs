/*
 * XAML converter that works in both directions inside Convert: numeric strings become doubles, and
 * doubles become two-decimal strings.
 */
using System;
using Xamarin.Forms;

namespace CaldaVex.Misc
{
    public partial class DoubleConverter : ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;

            double result;

            // A non-string value reaches TryParse as null, which fails, so it moves on to the type
            // checks. Parsing uses the current culture.
            if(double.TryParse(value as string, out result))
            {
                return result;
            }
            if (value is double)
            {
                // Example: 3.14159 becomes "3.14" and 2 becomes "2.00".
                return ((double)value).ToString("0.00");
            } else if (value is double?)
            {
                return ((double?)value)?.ToString("0.00");
            } else
            {
                return null;
            }
        }
     
    }
}
