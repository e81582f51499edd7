/*
 * XAML converter that turns a string path into a UriImageSource pointing at either a web address
 * or an embedded resource. Non-strings and empty strings give null.
 */
using CaldaVex.Extensions;
using System;
using Xamarin.Forms;
namespace CaldaVex.Misc
{
    public class ImageConverter : ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            Uri uri = null;
            switch (value)
            {
                case String data:
                    if (data == "" || data == null)
                        return null;
                    // Any string that starts with "http", "https" included, is treated as
                    // absolute, so a relative path must not begin with those letters.
                    if (data.StartsWith("http")) // Absolute url: load from web
                    {
                        uri = new Uri(data);
                    
                    } else
                    {
                        uri = new Uri("resource://" + "CaldaVex" + "." + data.Replace("/", "."));
                    }
                
                    break;
            }
            if (uri == null)
            {
                return null;
            } else
            {
                return ImageSource.FromUri(uri);
            }
           
        }
    }
}
