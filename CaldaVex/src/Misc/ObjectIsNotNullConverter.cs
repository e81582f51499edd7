/*
 * True for any non-null value and false for null.
 */
using System;
using Xamarin.Forms;

namespace CaldaVex.Misc
{
    public class ObjectIsNotNullConverter : ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            return value is not null;
        }
    }
}
