/*
 * Null gives false. A value not castable to IEnumerable<object>, such as a List<int>, throws
 * ApplicationException. Otherwise the result is the negation of IsNullOrEmpty on the sequence.
 */
using System;
using System.Collections.Generic;
using CaldaVex.Extensions;
using Microsoft.Azure.NotificationHubs;

namespace CaldaVex.Misc
{
    public class EnumerableIsNotNullOrEmptyConverter : ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) return false;
            var list = value as IEnumerable<object>;
            if(list == null) throw new ApplicationException("value is not IEnumerable in EnumerableIsNotNullOrEmptyConverter");
            return !list.IsNullOrEmpty();
        }
    }
}
