using CaldaVex.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace CaldaVex.Misc
{
    /// <summary>
    /// Registered as the not-empty check, and bound where a non-empty list is expected.
    /// </summary>
    public class EnumberableIsNotNullOrEmptyConverter : ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Calls HasNullOrEmpty, not a negated IsNullOrEmpty; non-object sequences throw on the
            // cast.
            return ((IEnumerable<object>)value).HasNullOrEmpty();
        }
       
        
    }
}
