/*
 * Converting back returns the bound value unchanged, so edits reach the source untouched.
 */
using System;
using System.Globalization;
using CaldaVex.Extensions;
using Xamarin.Forms;

namespace CaldaVex.Misc
{
    public partial class IsStringNullConverter : ODConverterAbs
    {
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
