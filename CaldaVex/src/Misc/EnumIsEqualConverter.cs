/*
 * Compares the enum value's int form with the parameter after Convert.ToInt32, so "2" and 2 both
 * work; a value that is not an int-backed enum or int throws at the unboxing cast.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace CaldaVex.Misc
{
    public class EnumIsEqualConverter : ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
         
            return ((int)value) == System.Convert.ToInt32(parameter);
        }
    }
}
