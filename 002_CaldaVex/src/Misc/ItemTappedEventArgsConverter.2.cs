using System;

namespace CaldaVex.Misc
{
    /// <summary>
    /// Unwraps ItemTappedEventArgs to the tapped item, so a command receives the item itself.
    /// </summary>
    public class ItemTappedEventArgsConverter : ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var args = value as Xamarin.Forms.ItemTappedEventArgs;
            if (args == null) throw new ArgumentException("Expected TappedEventArgs as value", nameof(value));
            return args.Item;
        }
    }
}
