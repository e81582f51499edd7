/*
 * Upper-cases strings using the current culture's casing rules; other values pass through
 * unchanged.
 */
using System;
using Xamarin.Forms;

namespace CaldaVex.Misc
{
    public class ToUpperConverter : ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(value is string)
            {
                return ((string)value).ToUpper();
            }
            return value;

        }
    }
}
