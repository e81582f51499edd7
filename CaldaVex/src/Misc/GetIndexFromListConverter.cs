/*
 * Returns the element of a bound IList<string> at the index given by the parameter, or null when
 * either one has the wrong type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace CaldaVex.Misc
{
    public class GetIndexFromListConverter :ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter must be a boxed int, so a string parameter such as "0" from XAML gives
            // null.
            if (value is null || !(value is IList<string> list) || !(parameter is int position))
            {
                return null;
            }
            if (position < 0)
            {
                // Negative indexes count from the end: -1 on five items becomes 4, the last one.
                // An index that is still out of range makes ElementAt throw
                // ArgumentOutOfRangeException.
                position = list.Count + position;
            }
            return list.ElementAt(position);
        }
    }
}
