/*
 * Returns the first string of an ICollection<string>, or an empty string when the value is null,
 * empty or of another type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace CaldaVex.Misc
{
    public class FirstStringInListConverter : ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is ICollection<string> list) || list.Count <= 0)
            {
                return "";
            }
            return list.ElementAt(0);
        }
    }
}
