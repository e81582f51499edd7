/*
 * True for null and non-string values without calling the extension; for strings, the
 * IsNullOrEmpty extension decides.
 */
using CaldaVex.Extensions;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace CaldaVex.Misc
{
    public class StringIsNullOrEmptyConverter : ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value as string == null || (value as string).IsNullOrEmpty();
        }
    }
}
