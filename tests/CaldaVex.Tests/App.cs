using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DeviceStandIn;
using Microsoft.AspNetCore.Builder;
using Rg.Plugins.Popup.Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CaldaVex.Tests
{
    /// <summary>
    /// Starts the shop service stand-in once, and the app on a fresh phone as its MainActivity
    /// does; helpers to find elements on the text screen.
    /// </summary>
    public static class App
    {
        public static readonly (double, double) McMinnville = (45.2088, -123.1987);
        public static readonly (double, double) Seattle = (47.6062, -122.3321);
        private static readonly Lazy<string> _serviceUrl = new Lazy<string>(() =>
        {
            // Port 0 lets the OS pick a free port, and the bound address, with its real port, is
            // then read from server.Urls.
            var server = ShopServer.Create(new[] { "--urls", "http://127.0.0.1:0" });
            server.StartAsync().Wait();
            var url = server.Urls.First() + "/";
            Environment.SetEnvironmentVariable("NOTIFICATION_HUB_ENDPOINT", url);
            return url;
        });

        public static string ServiceUrl => _serviceUrl.Value;

        private static readonly Lazy<string> _dataRoot = new Lazy<string>(() =>
        {
            var root = Path.Combine(Path.GetTempPath(), "caldavex-tests");
            // The root is wiped only on its first use in a run. Each NewDataDir is a new unique
            // folder under it, so a phone starts with no saved data unless a test passes an
            // earlier directory to Start again.
            if (Directory.Exists(root)) Directory.Delete(root, true);
            return root;
        });

        public static string NewDataDir() => Path.Combine(_dataRoot.Value, Guid.NewGuid().ToString("N"));

        public static Phone Start(string dataDir = null, (double, double)? gps = null, bool gpsOff = false, string serviceUrl = null, Action<DeviceState> before = null)
        {
            // The stack is copied to a list first, because each removal changes it and raises that
            // page's Disappearing.
            foreach (var popup in PopupNavigation.Instance.PopupStack.ToList())
                PopupNavigation.Instance.RemovePageAsync(popup).Wait();
            // With gpsOff the position is null; otherwise the given gps is used, or McMinnville by
            // default.
            var phone = new Phone(dataDir ?? NewDataDir(), new Dictionary<string, string> { ["ServiceUrl"] = serviceUrl ?? ServiceUrl }, gpsOff ? null : gps ?? McMinnville);
            // This runs before phone.Start(), so a test can preset DeviceState.Current ahead of
            // the app's launch.
            before?.Invoke(DeviceState.Current);
            phone.Start();
            return phone;
        }

        /// <summary>The number of the first element whose line holds the text.</summary>
        public static string N(string screen, string text)
        {
            // First throws when no line holds both the text and a bracketed number. For example,
            // the line "[7] Vendors" with the text "Vendors" gives "7".
            var line = screen.Split('\n').First(l => l.Contains(text) && Regex.IsMatch(l, @"\[\d+\]"));
            return Regex.Match(line, @"\[(\d+)\]").Groups[1].Value;
        }

        /// <summary>Opens the flyout item with this title.</summary>
        public static string Go(this Phone phone, string title) =>
            phone.Do("go " + Regex.Match(phone.Do("menu"), @"\[(\d+)\] " + Regex.Escape(title) + @"( \*)?(\n|$)").Groups[1].Value);

        public static string Tap(this Phone phone, string text) => phone.Do("tap " + N(phone.Screen(), text));

        public static List<string> Opened => DeviceState.Current.OpenedUrls.ToList();

        /// <summary>The toast on screen, waiting up to 10 s for one to show.</summary>
        public static string Toast
        {
            get
            {
                // 100 polls of 100 ms each make the 10 s limit; if no toast shows, the result is
                // null.
                for (int i = 0; i < 100 && DeviceState.Current.CurrentToast == null; i++)
                    System.Threading.Thread.Sleep(100);
                return DeviceState.Current.CurrentToast?.Text;
            }
        }
    }
}
