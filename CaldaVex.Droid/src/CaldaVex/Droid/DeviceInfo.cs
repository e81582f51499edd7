/*
 * Supplies Android-specific device and app details through IDeviceInfo: the installed package's
 * version code and version name, a device name, and the Android ID setting. Package and settings
 * lookups go through the current Xamarin.Forms context.
 */
using CaldaVex.Base;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Bluetooth;
using AndroidX.Core.Content.PM;

namespace CaldaVex.Droid
{
    public class DeviceInfo : IDeviceInfo
    {
        /// <summary>
        /// Read on every access rather than stored.
        /// </summary>
        Context _context => Xamarin.Forms.Forms.Context;

        public long GetBuildNumber()
        {
            var info = _context.PackageManager.GetPackageInfo(_context.PackageName, 0);
            // Either path returns the full 64-bit version code; LongVersionCode exists from API 28
            // on, and below it PackageInfoCompat reads the older version code.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.P)
            {
                return info.LongVersionCode;
            }

            return PackageInfoCompat.GetLongVersionCode(info);
        }

        public string GetDeviceName()
        {
            string btDeviceName = "";
            
            // Any exception while reading the Bluetooth adapter is swallowed, leaving the name
            // empty; a missing adapter gives null.
            ExceptionCore.SwallowAnyException(() =>
                {
                    BluetoothAdapter btAdapter = BluetoothAdapter.DefaultAdapter;
                    btDeviceName = btAdapter?.Name;
                }
            );

            // Falls back to the Essentials device name when Bluetooth gave nothing.
            if (string.IsNullOrEmpty(btDeviceName))
            {
                btDeviceName = Xamarin.Essentials.DeviceInfo.Name;
            }

            return btDeviceName;
        }

        public string GetUniqueIdentifier() {
            return global::Android.Provider.Settings.Secure.GetString(_context.ContentResolver, global::Android.Provider.Settings.Secure.AndroidId);
        }
            

        public System.Version GetVersion()
        {
            var info = _context.PackageManager.GetPackageInfo(_context.PackageName, 0);
            // System.Version throws unless VersionName is two to four dot-separated numbers:
            // "1.2.3" parses, "1.2-beta" throws.
            return new System.Version(info.VersionName);
        }
    }
}
