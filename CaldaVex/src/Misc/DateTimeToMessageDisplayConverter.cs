/*
 * XAML converter that turns a DateTime into a short label for message lists, and gives an empty
 * string for null or non-DateTime values.
 */
using System;
using Xamarin.Forms;

namespace CaldaVex.Misc
{
    public class DateTimeToMessageDisplayConverter : ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is null || !(value is DateTime))
            {
                return "";
            }
            var date = (DateTime)value;
            double diff = DateTime.Now.Subtract(date).TotalDays;

            string result = "";
            // Counts elapsed 24-hour spans, not calendar days: 30 hours ago gives 1.25 and
            // "Yesterday", while exactly 1.0 matches neither test and shows the date.
            if (diff > 1 && diff < 2)
            {
                result = "Yesterday";
            }
            else if (diff < 1)
            {
                // Anything under a day shows only the time, and that includes future times, whose
                // diff is negative.
                result = date.ToShortTimeString();
            }
            else
            {
                result = date.ToShortDateString();
            }

            return result;
        }

    }
}
