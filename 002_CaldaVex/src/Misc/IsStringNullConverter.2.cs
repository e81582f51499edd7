using System;
using System.Globalization;
using CaldaVex.Extensions;
using Xamarin.Forms;

namespace CaldaVex.Misc
{
    public class IsStringNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double numberIfNullOrEmpty;
            // The parameter must be numeric text; otherwise this throws.
            if(!(parameter is string) || !double.TryParse(parameter as string, out numberIfNullOrEmpty)) throw new InvalidCastException();
            var valueString = value as string;
            // An empty string gives 100, while a non-empty string, null or a non-string value
            // gives the parameter's number.
            if(valueString != null && valueString.IsNullOrEmpty()) return 100;
            else return numberIfNullOrEmpty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
