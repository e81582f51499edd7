/*
 * Renders every Xamarin.Forms WebView on Android with scripts, zoom and file access enabled, and
 * loads its URL when the element is attached or its Source changes. URLs containing "caldavexapi"
 * are downloaded as PDFs on a background task, saved to the cache and shown in a bundled pdf.js
 * viewer page. All other URLs load directly. A failed PDF download shows an error toast and
 * message, and the same URL can then be tried again.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Android.Content;
using CaldaVex.Base;
using CaldaVex.Storage;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.WebView), typeof(CaldaVex.Droid.CustomWebViewRenderer))]
namespace CaldaVex.Droid
{
    public class CustomWebViewRenderer : WebViewRenderer
    {
        #region Private Properties
        private Context _context;
        /// <summary>
        /// Last URL a load was started for; TryLoadUrl compares against it, and a failed PDF
        /// download resets it to null.
        /// </summary>
        private string _previousUrl;
        #endregion

        #region Construction and Destruction
        public CustomWebViewRenderer(Context context) : base(context)
        {
            _context = context;
        }
        #endregion

        #region Protected Methods
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);

            // File access from file URLs lets the viewer page, itself a file URL, read the saved
            // PDF.
            var settings = Control.Settings;
            settings.JavaScriptEnabled = true;
            settings.BuiltInZoomControls = true;
            settings.AllowContentAccess = true;
            settings.AllowFileAccess = true;
            settings.AllowFileAccessFromFileURLs = true;
            settings.AllowUniversalAccessFromFileURLs = false;
            settings.SetPluginState(global::Android.Webkit.WebSettings.PluginState.On);

            // The client keeps link navigation inside this WebView.
            Control.SetWebViewClient(new MyWebviewClient());
            TryLoadUrl();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to Source trigger a load here; other property changes go to the base
            // renderer.
            if (e.PropertyName != "Source")
            {
                base.OnElementPropertyChanged(sender, e);
                return;
            }

            TryLoadUrl();
        }
        #endregion

        #region Private Methods
        private void TryLoadUrl()
        {
            // Stays empty when the download or save throws, which the main-thread step treats as
            // failure.
            var localPath = "";
            // Only URL sources are handled; HTML and other sources load nothing here.
            var source = Element.Source as Xamarin.Forms.UrlWebViewSource;
            if (source == null || source.Url == null)
                return;

            // Skips reloading when Source is set again to the same URL, so a PDF is not downloaded
            // twice for one address; after a failed load the same URL is tried again.
            if (source.Url == _previousUrl)
                return;

            // A placeholder page is shown at once, before either direct or PDF loading begins.
            Control.LoadData("<h3>Loading...<h3>", "text/html", null);
            _previousUrl = source.Url;

            // Only URLs containing "caldavexapi" (in any case) are treated as PDF reports; every
            // other URL loads directly.
            if (!source.Url.ToLower().Contains("caldavexapi"))
            {
                Control.LoadUrl(source.Url);
                return;
            }

            // Download and save run off the main thread; the WebView is touched again only inside
            // BeginInvokeOnMainThread.
            Task.Run(async () =>
            {
                // Every report is saved under this one name in the cache directory.
                var fileName = "QOH-report";
                try
                {
                    using (var client = new HttpClient())
                    {
                        var pdfBytes = await client.GetByteArrayAsync(source.Url);
                        localPath = await StorageManager.TrySavePdfAsync(fileName, pdfBytes, DirectoryType.Cache);
                    }
                }
                catch (Exception)
                {
                }

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (string.IsNullOrWhiteSpace(localPath))
                    {
                        _previousUrl = null;
                        Injection.Resolve<IToast>().ShowToastError("Error loading PDF");
                        Control.LoadData("Failed to load, please try again...", "text/plain", null);
                        return;
                    }

                    // The local path is URL-encoded so it survives as the viewer's file query
                    // parameter, e.g. "/data/r.pdf" becomes "%2Fdata%2Fr.pdf".
                    Control.LoadUrl("file:///android_asset/pdfjs/web/viewer.html?file=file:///" + WebUtility.UrlEncode(localPath));
                });
            });
        }
        #endregion
    }

    internal class MyWebviewClient : global::Android.Webkit.WebViewClient
    {
        public override bool ShouldOverrideUrlLoading(global::Android.Webkit.WebView view, string url)
        {
            // Returning false lets the WebView load every navigated URL itself rather than handing
            // it to another app.
            return false;
        }
    }
}
