using System;
using System.Globalization;
using Xamarin.Forms;

namespace CaldaVex.Misc
{
    /// <summary>
    /// The opposite of CountToBoolConverter: true unless the value is an int above zero.
    /// </summary>
    public class InverseCountToBoolConverter : ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is int && (int)value > 0);
        }
    }
}
