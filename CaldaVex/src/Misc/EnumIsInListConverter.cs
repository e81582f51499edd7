/*
 * XAML converter that gives true when the bound value's ToString output matches one of the names
 * in a pipe-separated parameter.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace CaldaVex.Misc
{
    public class EnumIsInListConverter : ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string[] comparisonValues;
            if(parameter is string)
            {
                // For example, "Open|Closed" gives ["Open","Closed"]; a missing or non-string
                // parameter gives false.
                comparisonValues = ((string)parameter).Split('|');
            } else
            {
                return false;
            }
            

            // The match is exact and case-sensitive, so spaces around names in the parameter
            // prevent a match.
            return Array.Exists(comparisonValues, item => item == value.ToString());
        }
    }
}
