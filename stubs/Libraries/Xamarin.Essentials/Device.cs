// Stand-in for the rest of Xamarin.Essentials that the app calls: Connectivity, Launcher, Browser,
// PhoneDialer, Map, Clipboard, DeviceInfo, FileSystem and MainThread, all answered from (and
// recorded in) the device state; the main thread is Xamarin.Forms' own.
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using DeviceStandIn;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public static class Connectivity
    {
        /// <summary>
        /// This stub only ever reports Internet or None, never Local, ConstrainedInternet or
        /// Unknown.
        /// </summary>
        public static NetworkAccess NetworkAccess => DeviceState.Current.HasInternet ? NetworkAccess.Internet : NetworkAccess.None;
    }

    static class Opener
    {
        // Schemes the stand-in phone has an app for: browser, dialer, mail, messages, maps.
        static readonly string[] Handled = { "http", "https", "tel", "mailto", "sms", "geo", "google.navigation" };

        internal static Uri Parse(string uri)
            => uri == null ? throw new ArgumentNullException(nameof(uri)) : new Uri(uri, UriKind.Absolute);

        /// <summary>
        /// This stub answers from a fixed list of schemes. Xamarin.Essentials instead asks the
        /// platform whether an installed app can handle the address.
        /// </summary>
        internal static bool CanOpen(Uri uri) => Array.IndexOf(Handled, uri.Scheme.ToLowerInvariant()) >= 0;

        internal static void Open(Uri uri)
        {
            if (!CanOpen(uri)) throw new FeatureNotSupportedException($"No application on the device can open {uri.Scheme}: addresses.");
            var opened = DeviceState.Current.OpenedUrls;
            lock (opened) opened.Add(uri.OriginalString);
        }
    }

    public static class Launcher
    {
        public static Task<bool> CanOpenAsync(string uri) => Task.FromResult(Opener.CanOpen(Opener.Parse(uri)));
        public static Task OpenAsync(string uri) => OpenAsync(Opener.Parse(uri));
        public static Task OpenAsync(Uri uri) { Opener.Open(uri ?? throw new ArgumentNullException(nameof(uri))); return Task.CompletedTask; }

        public static Task<bool> TryOpenAsync(string uri)
        {
            var parsed = Opener.Parse(uri);
            if (!Opener.CanOpen(parsed)) return Task.FromResult(false);
            Opener.Open(parsed);
            return Task.FromResult(true);
        }
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(Opener.Parse(uri));

        public static Task OpenAsync(Uri uri)
        {
            if (uri == null) throw new ArgumentNullException(nameof(uri));
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
                throw new ArgumentException("The browser opens only http and https addresses.", nameof(uri));
            Opener.Open(uri);
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number)) throw new ArgumentNullException(nameof(number));
            Opener.Open(new Uri("tel:" + number.Trim()));
        }
    }

    public enum NavigationMode { None, Default, Bicycling, Driving, Transit, Walking }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
        public NavigationMode NavigationMode { get; set; }
    }

    public static class Map
    {
        public static Task OpenAsync(Location location, MapLaunchOptions options = null)
            => OpenAsync((location ?? throw new ArgumentNullException(nameof(location))).Latitude, location.Longitude, options);

        /// <summary>Hands the maps app a geo: address (or a navigation address when a mode is asked for).</summary>
        public static Task OpenAsync(double latitude, double longitude, MapLaunchOptions options = null)
        {
            var at = string.Format(CultureInfo.InvariantCulture, "{0},{1}", latitude, longitude);
            var mode = options?.NavigationMode ?? NavigationMode.None;
            string uri;
            if (mode != NavigationMode.None)
            {
                var m = mode switch { NavigationMode.Bicycling => "b", NavigationMode.Walking => "w", NavigationMode.Transit => "r", _ => "d" };
                uri = $"google.navigation:q={at}&mode={m}";
            }
            else
                uri = string.IsNullOrEmpty(options?.Name) ? $"geo:{at}?q={at}" : $"geo:{at}?q={at}({Uri.EscapeDataString(options.Name)})";
            Opener.Open(new Uri(uri));
            return Task.CompletedTask;
        }
    }

    public static class Clipboard
    {
        public static Task SetTextAsync(string text) { DeviceState.Current.Clipboard = text; return Task.CompletedTask; }
    }

    public static class DeviceInfo
    {
        public static string Name => DeviceState.Current.Identity.DeviceName;
    }

    public static class FileSystem
    {
        public static string AppDataDirectory => Folder("files");
        public static string CacheDirectory => Folder("cache");

        static string Folder(string name) => Directory.CreateDirectory(Path.Combine(DeviceState.Current.DataDir, name)).FullName;
    }

    public static class MainThread
    {
        /// <summary>
        /// Xamarin.Essentials runs the action at once when the caller is already on the main
        /// thread. This stub always queues it, so the action runs later even when called from the
        /// main thread.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action) => Xamarin.Forms.Device.BeginInvokeOnMainThread(action);

        public static Task InvokeOnMainThreadAsync(Action action)
            => InvokeOnMainThreadAsync(() => { action(); return Task.CompletedTask; });

        public static Task InvokeOnMainThreadAsync(Func<Task> function)
        {
            // Because of that queuing, this call never finishes synchronously, even when called
            // from the main thread, unlike Xamarin.Essentials.
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            BeginInvokeOnMainThread(async () =>
            {
                try { await function(); done.SetResult(true); }
                catch (Exception ex) { done.SetException(ex); }
            });
            return done.Task;
        }
    }
}
