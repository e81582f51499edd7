/*
 * The as cast turns non-strings into null, and the result is the negation of the IsNullOrEmpty
 * extension.
 */
using CaldaVex.Extensions;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace CaldaVex.Misc
{
    public class StringIsNotNullOrEmptyConverter : ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value as string).IsNullOrEmpty();
        }
    }
}
