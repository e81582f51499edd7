using System;
using System.Collections.Generic;
using CaldaVex.Extensions;
using Microsoft.Azure.NotificationHubs;

namespace CaldaVex.Misc
{
    /// <summary>
    /// Inverse of the not-empty converter: true for null or for a collection with no items.
    /// </summary>
    public class EnumberableIsNullOrEmptyConverter : ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) return true;
            // A List of int or another value-type sequence fails this cast and throws, not
            // returning false.
            var list = value as IEnumerable<object>;
            if(list == null) throw new ApplicationException("value is not IEnumerable in EnumberableIsNullOrEmptyConverter");
            return list.IsNullOrEmpty();
        }
    }
}
