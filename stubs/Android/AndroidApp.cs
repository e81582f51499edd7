// Stand-in for the Android SDK (Xamarin.Android bindings): Android.Content(.PM), Android.OS,
// Android.Runtime, Android.Util, Android.Provider, Android.Bluetooth, Manifest/Resource constants,
// AndroidX.Core.Content.PM. The package is read from the AndroidManifest.xml beside the app.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using DeviceStandIn;

namespace DeviceStandIn
{
    // The app's assemblies (loaded ones and their references, framework left out).
    internal static class AppAssemblies
    {
        static Tuple<int, List<Type>> _cache;
        static bool IsFramework(string n) => n.StartsWith("System") || n.StartsWith("Microsoft") || n == "netstandard" || n == "mscorlib";

        public static List<Type> Types()
        {
            var loaded = AppDomain.CurrentDomain.GetAssemblies();
            var cache = _cache;
            if (cache?.Item1 == loaded.Length) return cache.Item2;
            var seen = new Dictionary<string, Assembly>();
            var queue = new Queue<Assembly>(loaded);
            while (queue.Count > 0)
            {
                var a = queue.Dequeue();
                if (a.IsDynamic || IsFramework(a.GetName().Name) || !seen.TryAdd(a.FullName, a)) continue;
                foreach (var r in a.GetReferencedAssemblies().Where(r => !IsFramework(r.Name) && !seen.ContainsKey(r.FullName)))
                    try { queue.Enqueue(Assembly.Load(r)); } catch (IOException) { }
            }
            var types = seen.Values.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } }).ToList();
            _cache = Tuple.Create(AppDomain.CurrentDomain.GetAssemblies().Length, types);
            return types;
        }

        // The app head: the assembly of the MainLauncher activity.
        public static Assembly Head => Android.App.Activity.FindMainLauncher()?.Assembly;

        // Int fields of every Resource.KIND class, the app head's first.
        public static IEnumerable<(Type Class, string Name, int Value)> ResourceFields(string kind)
        {
            var head = Head;
            return Types().Where(t => t.Name == kind && t.DeclaringType?.Name == "Resource").OrderBy(t => t.Assembly == head ? 0 : 1)
                .SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)).Select(f => (t, f.Name, (int)f.GetValue(null))));
        }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission { public const string PostNotifications = "android.permission.POST_NOTIFICATIONS"; }
    }

    public static class Resource
    {
        public static class Drawable { public const int IcDialogInfo = 0x01080093; }
    }
}

namespace Android.Util
{
    public static class Log
    {
        /// <summary>
        /// This stub writes to standard error and returns nothing, unlike Android, which writes to
        /// logcat and returns the number of bytes written.
        /// </summary>
        public static void Warn(string tag, string msg) => Console.Error.WriteLine($"W/{tag}: {msg}");
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        static bool _done, _running;

        // Library Resource classes take the app head's ids: each writable static int field gets the value of the same-named field in the head's Resource (const fields cannot move).
        public static void UpdateIdValues()
        {
            if (_done || _running) return;
            _running = true;
            try
            {
                var all = AppAssemblies.Types().Where(t => t.Name == "Resource" && t.DeclaringType == null).ToList();
                var head = AppAssemblies.Head;
                var app = all.FirstOrDefault(t => t.Assembly == head);
                if (app == null) return;
                foreach (var kind in all.Where(t => t != app).SelectMany(t => t.GetNestedTypes()))
                    foreach (var f in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int) && !f.IsLiteral && !f.IsInitOnly))
                        if (app.GetNestedType(kind.Name)?.GetField(f.Name, BindingFlags.Public | BindingFlags.Static) is FieldInfo s && s.FieldType == typeof(int))
                            f.SetValue(null, s.GetValue(null));
                _done = true;
            }
            finally { _running = false; }
        }
    }
}

namespace Android.OS
{
    /// <summary>
    /// Only API levels 28 to 34 have names in this stub, unlike Android's BuildVersionCodes, which
    /// also lists earlier and later levels; any other level from DeviceState still casts but prints
    /// as a bare number.
    /// </summary>
    public enum BuildVersionCodes { P = 28, Q = 29, R = 30, S = 31, SV2 = 32, Tiramisu = 33, UpsideDownCake = 34 }

    public static class Build
    {
        public static class VERSION { public static BuildVersionCodes SdkInt => (BuildVersionCodes)DeviceState.Current.SdkInt; }
    }

    /// <summary>
    /// This stub holds only string values, unlike Android's Bundle, which also stores ints,
    /// booleans, arrays, parcelables and other types.
    /// </summary>
    public sealed class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values;
        public Bundle() { _values = new Dictionary<string, object>(); }
        public Bundle(Bundle other) { _values = new Dictionary<string, object>(other._values); }
        public void PutString(string key, string value) => _values[key] = value;
        public string GetString(string key) => _values.TryGetValue(key, out var v) ? v as string : null;
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenLayout = 0x100, UiMode = 0x200, ScreenSize = 0x400, SmallestScreenSize = 0x800 }

    [Flags]
    public enum PackageInfoFlags { Activities = 0x1, MetaData = 0x80, Permissions = 0x1000 }

    public class PackageInfo : Java.Lang.Object
    {
        private long _longVersionCode;
        public string PackageName, VersionName;
        public int VersionCode;
        // Added in API 28: below it the method is missing.
        public long LongVersionCode
        {
            get => DeviceState.Current.SdkInt >= 28 ? _longVersionCode : throw new MissingMethodException("PackageInfo", "getLongVersionCode");
            set => _longVersionCode = value;
        }
    }

    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        public class NameNotFoundException : Exception { public NameNotFoundException(string name) : base(name) { } }

        // Only the app itself is installed.
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var m = AppManifest.Load();
            if (packageName != m.Package) throw new NameNotFoundException(packageName);
            // The flags argument is ignored in this stub, unlike Android, which fills in
            // activities, metadata or permissions only when the matching flag is passed.
            return new PackageInfo { PackageName = m.Package, VersionName = m.VersionName, VersionCode = (int)m.VersionCode, LongVersionCode = m.VersionCode };
        }
    }

    // AndroidManifest.xml in AppContext.BaseDirectory (the app head copies it there).
    internal sealed class AppManifest
    {
        public string Package, VersionName;
        public long VersionCode;
        public HashSet<string> Permissions;
        static AppManifest _loaded;

        public static AppManifest Load()
        {
            if (_loaded != null) return _loaded;
            var path = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
            if (!File.Exists(path)) throw new FileNotFoundException("The app's AndroidManifest.xml is not beside it: " + path, path);
            XNamespace a = "http://schemas.android.com/apk/res/android";
            var root = XDocument.Load(path).Root;
            long.TryParse((string)root.Attribute(a + "versionCode"), out var code);
            return _loaded = new AppManifest
            {
                Package = (string)root.Attribute("package"),
                VersionName = (string)root.Attribute(a + "versionName"),
                VersionCode = code,
                Permissions = root.Elements("uses-permission").Select(e => (string)e.Attribute(a + "name")).ToHashSet(),
            };
        }
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { ClearTop = 0x4000000, NewTask = 0x10000000, SingleTop = 0x20000000 }

    public class ActivityNotFoundException : Exception { public ActivityNotFoundException(string msg) : base(msg) { } }

    public class ContentResolver : Java.Lang.Object { internal static readonly ContentResolver Instance = new ContentResolver(); }

    public class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";
        public const string NotificationService = "notification";

        public string PackageName => AppManifest.Load().Package;
        public PackageManager PackageManager => PackageManager.Instance;
        public ContentResolver ContentResolver => ContentResolver.Instance;

        public Java.Lang.Object GetSystemService(string name) => name switch
        {
            LayoutInflaterService => Android.Views.LayoutInflater.From(this),
            NotificationService => Android.App.NotificationManager.FromContext(this),
            _ => null,
        };

        // Denied when the manifest lacks it or the device says no (DeviceState.Permissions by "android.permission.POST_NOTIFICATIONS", "POST_NOTIFICATIONS" or "PostNotifications"). POST_NOTIFICATIONS needs no grant before API 33.
        public Permission CheckSelfPermission(string permission)
        {
            var shortName = permission.Substring(permission.LastIndexOf('.') + 1);
            if (shortName == "POST_NOTIFICATIONS" && DeviceState.Current.SdkInt < 33) return Permission.Granted;
            if (!AppManifest.Load().Permissions.Contains(permission)) return Permission.Denied;
            var pascal = string.Concat(shortName.Split('_').Where(w => w.Length > 0).Select(w => w[0] + w.Substring(1).ToLowerInvariant()));
            var s = DeviceState.Current;
            return s.IsPermissionGranted(permission) && s.IsPermissionGranted(shortName) && s.IsPermissionGranted(pascal) ? Permission.Granted : Permission.Denied;
        }
    }

    public class Intent : Java.Lang.Object
    {
        private Bundle _extras;
        /// <summary>
        /// The context argument is ignored in this stub, and Component is the class's Type; Android
        /// instead builds a ComponentName from the context's package and the class.
        /// </summary>
        public Intent(Context packageContext, Type type) { Component = type; }
        public Intent(Intent o) { Component = o.Component; Flags = o.Flags; _extras = o._extras == null ? null : new Bundle(o._extras); }

        // The activity class to start.
        public Type Component { get; }
        public ActivityFlags Flags { get; set; }
        public Bundle Extras => _extras == null ? null : new Bundle(_extras);

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent PutExtra(string name, string value) { (_extras ??= new Bundle()).PutString(name, value); return this; }
        public string GetStringExtra(string name) => _extras?.GetString(name);
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";
            /// <summary>
            /// Any name other than android_id gives null in this stub, unlike Android, which
            /// returns the stored value of whichever secure setting is named.
            /// </summary>
            public static string GetString(ContentResolver resolver, string name) => name == AndroidId ? DeviceState.Current.Identity.DeviceId : null;
        }
    }
}

namespace Android.Bluetooth
{
    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        /// <summary>
        /// This stub always hands out an adapter, unlike Android, where DefaultAdapter is null on a
        /// device without Bluetooth.
        /// </summary>
        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();
        // Null while the device has no Bluetooth name.
        public string Name => DeviceState.Current.Identity.BluetoothName;
    }
}

namespace AndroidX.Core.Content.PM
{
    public static class PackageInfoCompat
    {
        public static long GetLongVersionCode(PackageInfo info) => DeviceState.Current.SdkInt >= 28 ? info.LongVersionCode : info.VersionCode;
    }
}
