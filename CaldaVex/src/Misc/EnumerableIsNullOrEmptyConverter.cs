/*
 * Passes the bound value, cast to IEnumerable<object>, to IEnumerableExtensions.IsNullOrEmpty;
 * both branches make the same call.
 */
using CaldaVex.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace CaldaVex.Misc
{
    public class EnumerableIsNullOrEmptyConverter : ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
           // The cast needs a sequence of reference types, because IEnumerable<T> covariance does
           // not cover value types; a List<int> or an int[] throws InvalidCastException.
           if(value is Array || value is IEnumerable<object>)
            {
                return ((IEnumerable<object>)value).IsNullOrEmpty();
            }
            return IEnumerableExtensions.IsNullOrEmpty((IEnumerable<object>)value);
        }
       
        
    }
}
