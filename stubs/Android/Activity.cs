// Stand-in for Android.App (Xamarin.Android bindings): [Activity], Application, Activity with its
// lifecycle run in this process, Service, notification channels and the shade (kept in
// DeviceState.Notifications), PendingIntent, ActivityManager's process importance.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using DeviceStandIn;
using static Xamarin.Forms.Forms;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class Application : Context
    {
        internal static readonly Application Instance = new Application();
        public static Context Context => Instance;
    }

    public class Service : Context { }

    public class Activity : Context
    {
        // The activity on top: the last one launched and not finished.
        public static Activity Current { get; private set; }
        public Intent Intent { get; set; }
        public Application Application => Application.Instance;
        public bool IsCreated { get; private set; }
        public bool IsStarted { get; private set; }
        public bool IsResumed { get; private set; }
        public bool IsFinishing { get; private set; }

        public static Type FindMainLauncher() => AppAssemblies.Types().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>(false)?.MainLauncher == true);

        // Starts a new instance (default: the MainLauncher) with OnCreate, OnStart, OnResume; the one on top goes to the background.
        public static Activity Launch(Type activityType = null, Intent intent = null)
        {
            activityType ??= FindMainLauncher() ?? throw new ActivityNotFoundException("No activity is marked MainLauncher");
            if (activityType.IsAbstract || !typeof(Activity).IsAssignableFrom(activityType))
                throw new ActivityNotFoundException("Unable to instantiate activity " + activityType.FullName);
            lock (UiLock)
            {
                Current?.MoveToBackground();
                var a = Current = (Activity)Activator.CreateInstance(activityType);
                a.Intent = intent ?? new Intent(Application.Context, activityType);
                a.OnCreate(null);
                if (!a.IsCreated) throw new InvalidOperationException($"{activityType.FullName} did not call through to base.OnCreate()");
                a.BringToFront();
                return a;
            }
        }

        // Home key: OnPause, OnStop.
        public void MoveToBackground()
        {
            lock (UiLock) { if (IsResumed) OnPause(); if (IsStarted) OnStop(); }
        }

        // Back to the activity: OnStart (when stopped), OnResume.
        public void BringToFront()
        {
            lock (UiLock) { if (IsFinishing) return; if (!IsStarted) OnStart(); if (!IsResumed) OnResume(); }
        }

        public void Finish()
        {
            lock (UiLock)
            {
                if (IsFinishing) return;
                IsFinishing = true;
                MoveToBackground();
                OnDestroy();
                if (Current == this) Current = null;
            }
        }

        // An intent for the activity on top (its class or a base of it) with SingleTop or ClearTop goes to OnNewIntent; any other starts a new instance.
        internal static void Start(Intent intent)
        {
            lock (UiLock)
            {
                var top = Current;
                if (top == null || !intent.Component.IsInstanceOfType(top) || (intent.Flags & (ActivityFlags.SingleTop | ActivityFlags.ClearTop)) == 0)
                {
                    Launch(intent.Component, intent);
                    return;
                }
                if (top.IsResumed) top.OnPause();
                top.OnNewIntent(intent);
                top.BringToFront();
            }
        }

        protected virtual void OnCreate(Bundle savedInstanceState) => IsCreated = true;
        protected virtual void OnStart() => IsStarted = true;
        protected virtual void OnResume() => IsResumed = true;
        protected virtual void OnPause() => IsResumed = false;
        protected virtual void OnStop() => IsStarted = false;
        protected virtual void OnDestroy() => IsCreated = false;
        // As on Android, the base leaves Intent as the launching one.
        protected virtual void OnNewIntent(Intent intent) { }

        // The "dialog" answers from the manifest and the device state (recorded in DeviceState.PermissionRequests), then OnRequestPermissionsResult gets the answers.
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            lock (DeviceState.Current.PermissionRequests) DeviceState.Current.PermissionRequests.AddRange(permissions);
            var results = permissions.Select(CheckSelfPermission).ToArray();
            lock (UiLock) OnRequestPermissionsResult(requestCode, permissions, results);
        }

        // The base has no use for the answers.
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }
    }

    [Flags]
    public enum PendingIntentFlags { Mutable = 0x2000000, Immutable = 0x4000000, UpdateCurrent = 0x8000000, OneShot = 0x40000000 }

    public sealed class PendingIntent : Java.Lang.Object
    {
        // The phone's pending intents: one per request code, activity and flags.
        private static readonly Dictionary<(DeviceState, int, Type, PendingIntentFlags), PendingIntent> Made = new Dictionary<(DeviceState, int, Type, PendingIntentFlags), PendingIntent>();
        private (DeviceState, int, Type, PendingIntentFlags) _key;
        private Intent _intent;
        private PendingIntentFlags _flags;
        private bool _sent;

        // As on Android, asking again with the same request code, activity and flags gives the one already made, with its extras unless UpdateCurrent.
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            if (DeviceState.Current.SdkInt >= 31 && (flags & (PendingIntentFlags.Immutable | PendingIntentFlags.Mutable)) == 0)
                throw new ArgumentException("Targeting S+ requires FLAG_IMMUTABLE or FLAG_MUTABLE");
            var key = (DeviceState.Current, requestCode, intent.Component, flags & ~PendingIntentFlags.UpdateCurrent);
            lock (Made)
            {
                if (!Made.TryGetValue(key, out var made))
                    Made[key] = made = new PendingIntent { _key = key, _intent = new Intent(intent), _flags = flags };
                else if (flags.HasFlag(PendingIntentFlags.UpdateCurrent))
                    made._intent = new Intent(intent);
                return made;
            }
        }

        // Starts the activity with a copy of the intent; a OneShot one only once, and it is then forgotten.
        public void Send()
        {
            if (_sent && _flags.HasFlag(PendingIntentFlags.OneShot)) throw new InvalidOperationException("PendingIntent canceled (OneShot, already sent)");
            _sent = true;
            if (_flags.HasFlag(PendingIntentFlags.OneShot)) lock (Made) Made.Remove(_key);
            Activity.Start(new Intent(_intent));
        }
    }

    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4 }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { (Id, Name, Importance) = (id, name, importance); }
        public string Id, Name, Description;
        public NotificationImportance Importance;
    }

    public class Notification : Java.Lang.Object
    {
        public string ChannelId, Title, Text;
        public int SmallIcon, LightArgb, LightOnMs, LightOffMs;
        public bool AutoCancel, ShowWhen = true;
        public long[] Vibrate;
        public PendingIntent ContentIntent;
        public DateTime When;
        internal Notification Copy() => (Notification)MemberwiseClone();
    }

    public class NotificationManager : Java.Lang.Object
    {
        private static readonly NotificationManager Instance = new NotificationManager();
        private readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();

        public static NotificationManager FromContext(Context context) => Instance;

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (_channels) _channels.TryAdd(channel.Id, channel); // an existing channel is kept
        }

        // Posts to the shade, replacing the same id; dropped as Android drops it when the channel was never created (API 26+) or notifications are not permitted.
        public void Notify(int id, Notification n)
        {
            if (n.SmallIcon == 0) throw new ArgumentException("Invalid notification (no valid small icon)");
            lock (_channels)
                if (DeviceState.Current.SdkInt >= 26 && (n.ChannelId == null || !_channels.ContainsKey(n.ChannelId)))
                {
                    Log.Warn("NotificationService", $"No Channel found for notification {id} (channel {n.ChannelId}): not posted");
                    return;
                }
            if (Application.Context.CheckSelfPermission(Manifest.Permission.PostNotifications) != Permission.Granted)
            {
                Log.Warn("NotificationService", $"Notifications not permitted: {id} not posted");
                return;
            }
            var shade = DeviceState.Current.Notifications;
            var posted = new DeviceState.PostedNotification { Id = id, ChannelId = n.ChannelId, Title = n.Title, Text = n.Text };
            posted.OpenAction = () =>
            {
                if (n.AutoCancel) lock (shade) shade.Remove(posted);
                n.ContentIntent?.Send();
            };
            lock (shade) { shade.RemoveAll(p => p.Id == id); shade.Add(posted); }
        }
    }

    public enum Importance { Foreground = 100, Visible = 200, Service = 300, Background = 400, Empty = 500 }

    public class ActivityManager : Java.Lang.Object
    {
        public class RunningAppProcessInfo : Java.Lang.Object { public Importance Importance { get; set; } }

        // Foreground while an activity is resumed, Visible while started, else Background; Empty with no activity.
        public static void GetMyMemoryState(RunningAppProcessInfo outState)
        {
            var a = Activity.Current;
            outState.Importance = a == null ? Importance.Empty : a.IsResumed ? Importance.Foreground : a.IsStarted ? Importance.Visible : Importance.Background;
        }
    }
}
