/*
 * Gives true only for a boxed int above zero; null, zero, negative numbers and every other type, a
 * long included, give false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace CaldaVex.Misc
{
    public class CountToBoolConverter : ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int && (int)value > 0)
                return true;

            return false;
        }

     
    }
}
