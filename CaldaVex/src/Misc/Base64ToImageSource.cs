/*
 * XAML converter that turns a base64 string into an ImageSource when the string has more than one
 * character and is not all whitespace. Any other value gives null.
 */
using System;
using Xamarin.Forms;

namespace CaldaVex.Misc
{
    public class Base64ToImageSource : ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {



            if (value is string base64String && base64String.Length > 1 && !string.IsNullOrWhiteSpace(base64String))
            {
                // The bytes are decoded inside the stream factory, so invalid base64 throws
                // FormatException when the image loads, not here, and the string is decoded again
                // on each load.
                return ImageSource.FromStream(() => new System.IO.MemoryStream(System.Convert.FromBase64String(base64String)));
            }
            return null;


        }

    }
}
