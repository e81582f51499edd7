/*
 * XAML converter that splits the bound string on commas and either caps the number of parts or
 * reports whether there are enough parts. The bound value must be a string; anything else throws
 * InvalidCastException at the cast.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace CaldaVex.Misc
{
    public class CSVMaxSizeConverter : ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string[] ValueSplit = ((string)value).Split(',');
            if (parameter is string par)
            {
                string[] ParameterSplit = par.Split(',');
                // The last comma part of the parameter is the cap, and the parts before it form
                // the overflow text; if that last part is not a number, the original value is
                // returned.
                if (int.TryParse(ParameterSplit[ParameterSplit.Length - 1], out int number))
                {
                    if (ValueSplit.Length >= number + 1)
                    {
                        // Example: value "a,b,c,d" with parameter "more,2" keeps three slots and
                        // puts "more" in the last one, giving ["a","b","more"].
                        Array.Resize(ref ValueSplit, number + 1);
                        ValueSplit[number] = string.Join(",", ParameterSplit, 0, ParameterSplit.Length - 1);
                        return ValueSplit;
                    }
                    else
                    {
                        // When there are fewer parts than the cap plus one, only the parameter's
                        // text parts are returned, so value "a,b" with "more,2" gives ["more"].
                        Array.Resize(ref ParameterSplit, ParameterSplit.Length - 1);
                        return ParameterSplit;
                    }
                }
            }
            else if (targetType == typeof(int) && int.TryParse(parameter?.ToString(), out int number))
            {
                // For a non-string parameter and an int target, the result is true when there are
                // at least that many parts.
                return ValueSplit.Length >= number;
            }
            else
            {
                return ValueSplit.Length > 0;
            }
            return value;
        }
    }
}
