using System;
using System.Collections;
using Microsoft.Azure.NotificationHubs;

namespace CaldaVex.Misc
{
    /// <summary>
    /// Returns the list item at the index given as a string parameter, for example "0" for the
    /// first item.
    /// </summary>
    public class GetIndexFromListConverter : ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Missing value or parameter yields null instead of throwing.
            if(value == null || parameter == null) return null;
            var list = value as IList;
            if(list == null) throw new ApplicationException("Did not pass an IList into GetIndexFromListConverter.");
            var valueString = parameter as string;
            if(valueString == null) throw new ApplicationException("Did not pass an String into GetIndexFromListConverter.");
            int index;
            if(!int.TryParse(valueString, out index)) throw new ApplicationException("Could not parse string: " + valueString + " to a Int32 in GetIndexFromListConverter.");
            // An out-of-range index yields null; for a list of 3 items, valid indexes are 0 to 2.
            if(index < 0 || list.Count - 1 < index) return null;
            return list[index];
        }
    }
}
