// Stand-in for the phone's hardware and OS state: one device, read by every stub (Android,
// Xamarin.Essentials, Plugin.Geolocator, ZXing.Mobile, the hub clients) and driven by stubs/Device.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace DeviceStandIn
{
    public class DeviceState
    {
        public static DeviceState Current { get; set; } = new DeviceState(Path.Combine(Path.GetTempPath(), "caldavex-device"));

        public DeviceState(string dataDir)
        {
            DataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(DataDir);
            var idFile = Path.Combine(DataDir, "device.json");
            if (File.Exists(idFile))
                JsonConvert.PopulateObject(File.ReadAllText(idFile), Identity);
            else
            {
                Identity.DeviceId = Guid.NewGuid().ToString("N").Substring(0, 16);
                Identity.FcmToken = Guid.NewGuid().ToString("N");
                File.WriteAllText(idFile, JsonConvert.SerializeObject(Identity));
            }
        }

        /// <summary>Holds Preferences, Application.Properties, app files and the SQLite file.</summary>
        public string DataDir { get; }

        public class DeviceIdentity
        {
            public string DeviceId { get; set; }
            public string FcmToken { get; set; }
            public string BluetoothName { get; set; }
            public string DeviceName { get; set; } = "Stand-in Phone";
        }
        public DeviceIdentity Identity { get; } = new DeviceIdentity();

        /// <summary>The GPS fix; null while GPS is off.</summary>
        public (double Latitude, double Longitude)? Gps { get; set; }

        /// <summary>Whether the phone has location hardware at all (GPS can then be on or off); true unless set.</summary>
        public bool HasLocationHardware { get; set; } = true;

        /// <summary>Answers to permission checks and requests by name (Camera, LocationWhenInUse, ...); granted unless set.</summary>
        public Dictionary<string, bool> Permissions { get; } = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
        public bool IsPermissionGranted(string name) => !Permissions.TryGetValue(name, out var granted) || granted;

        /// <summary>What the camera sees on the next scan; null cancels the scan.</summary>
        public string NextScan { get; set; }

        /// <summary>The phone's locale; the device runs the app in its culture.</summary>
        public string Locale { get; set; } = "en-US";

        public string Clipboard { get; set; }
        public bool HasInternet { get; set; } = true;

        /// <summary>Addresses handed to the browser, launcher, dialer and maps, oldest first.</summary>
        public List<string> OpenedUrls { get; } = new List<string>();

        public class ShownToast
        {
            public string Text { get; set; }
            public string BackgroundColor { get; set; }
            public string TextColor { get; set; }
        }
        /// <summary>Toasts in the order shown; the last one is on screen unless cancelled.</summary>
        public List<ShownToast> Toasts { get; } = new List<ShownToast>();
        public ShownToast CurrentToast { get; set; }

        /// <summary>Writes Identity back to device.json (after the FCM token is re-issued).</summary>
        public void SaveIdentity() => File.WriteAllText(Path.Combine(DataDir, "device.json"), JsonConvert.SerializeObject(Identity));

        /// <summary>Android API level the phone runs (33: runtime notification permission, channels).</summary>
        public int SdkInt { get; set; } = 33;

        /// <summary>Android permission names the app asked the user for, oldest first.</summary>
        public List<string> PermissionRequests { get; } = new List<string>();

        /// <summary>Set when the app asks to quit (Forms QuitApplication).</summary>
        public bool QuitRequested { get; set; }

        public class PostedNotification
        {
            public int Id { get; set; }
            public string ChannelId { get; set; }
            public string Title { get; set; }
            public string Text { get; set; }
            internal Action OpenAction { get; set; }
            /// <summary>A tap in the shade: sends its content intent; an auto-cancel one leaves the list.</summary>
            public void Open() => OpenAction?.Invoke();
        }
        /// <summary>Notifications in the shade, oldest first (lock it to read while the app may post).</summary>
        public List<PostedNotification> Notifications { get; } = new List<PostedNotification>();

        /// <summary>Address of the push hub stand-in (stubs/Server), from NOTIFICATION_HUB_ENDPOINT.</summary>
        public static string HubEndpoint => Environment.GetEnvironmentVariable("NOTIFICATION_HUB_ENDPOINT") ?? "http://127.0.0.1:5080/";
    }
}
