/*
 * Works out a list height from a per-row height and the number of items.
 */
using CaldaVex.Models;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace CaldaVex.Misc
{
    public class ItemsToHeightConverter : ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter == null)
                return -1;

            int height;

            // The parameter must be a string and the value a List<Item>. For example, "40" with
            // three items gives 40 * 3 + 50 = 170, and a non-numeric string gives -1.
            if (Int32.TryParse((string)parameter, out height))
                return (height * ((List<Item>)value).Count) + 50;

            return -1;
        }
    }
}
