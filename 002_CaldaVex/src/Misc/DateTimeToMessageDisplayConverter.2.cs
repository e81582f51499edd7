using System;
using Microsoft.Azure.NotificationHubs;

namespace CaldaVex.Misc
{
    /// <summary>
    /// Turns a message timestamp into a relative label, comparing calendar dates in local time.
    /// </summary>
    public class DateTimeToMessageDisplayConverter : ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(!(value is DateTime)) throw new Exception("Not a date time for DateTimeToMessageDisplayConverter.");
            var date = (DateTime)value;
            // Today shows the time, yesterday shows "Yesterday", the past week shows the weekday
            // name, and anything older shows the short date.
            if(date.Date == DateTime.Now.Date) return date.ToShortTimeString();
            else if(date.Date == DateTime.Now.Date.AddDays(-1)) return "Yesterday";
            else if(date.Date >= DateTime.Now.Date.AddDays(-7)) return date.DayOfWeek.ToString();
            else return date.ToShortDateString();
        }
    }
}
