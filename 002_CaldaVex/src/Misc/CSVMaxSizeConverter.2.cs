using System;
using System.Linq;
using Microsoft.Azure.NotificationHubs;

namespace CaldaVex.Misc
{
    /// <summary>
    /// Shortens a comma-separated string for display: "All" wins, and more items than the parameter
    /// allows shows a count.
    /// </summary>
    public class CSVMaxSizeConverter : ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int maxSize;
            string valueString;
            if(!((valueString = value as string) == null) && int.TryParse(parameter as string, out maxSize))
            {
                var list = valueString.Split(',');
                // Any item that is exactly "All" makes the whole value "All", regardless of how
                // many other items there are.
                if(list.Contains("All")) return "All";
                // With a max of 2, "a,b,c" becomes "(3)" while "a,b" is shown unchanged.
                if(list.Length > maxSize) return $"({list.Length})";
                else return valueString;
            }
            // Returns null when the value is not a string or the parameter is not an int.
            return null;
        }
    }
}
