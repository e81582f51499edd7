/*
 * Takes the tapped item out of ItemTappedEventArgs so it can be passed to a command; any other
 * input gives null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace CaldaVex.Misc
{
    public class ItemTappedEventArgsConverter : ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ItemTappedEventArgs args)
            {
                return args.Item;
            }

            return null;
        }

    }
}
