using System;
using System.Globalization;
using Xamarin.Forms;

namespace CaldaVex.Misc
{
    /// <summary>
    /// Base of the app's value converters: each one converts; going back is only for those that
    /// override it.
    /// </summary>
    public abstract class ODConverterAbs : IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException(GetType().Name + " converts one way only.");
        }
    }
}
