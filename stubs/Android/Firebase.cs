// Stand-in for Firebase Cloud Messaging on Android (Firebase.Messaging) and the Play services task
// awaited through Android.Gms.Extensions. The token is DeviceState's FCM token; the device hands
// messages to the app's service with FirebaseMessagingService.Deliver.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using DeviceStandIn;
using JObject = Java.Lang.Object;

namespace Android.Gms.Tasks
{
    public class Task : JObject
    {
        internal readonly System.Threading.Tasks.Task<JObject> Inner;
        internal Task(System.Threading.Tasks.Task<JObject> inner) { Inner = inner; }
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static TaskAwaiter<JObject> GetAwaiter(this Android.Gms.Tasks.Task task) => task.Inner.GetAwaiter();
    }
}

namespace Firebase.Messaging
{
    public class RemoteMessage : JObject
    {
        public RemoteMessage(IDictionary<string, string> data) { Data = new Dictionary<string, string>(data); }
        public IDictionary<string, string> Data { get; }
    }

    public class FirebaseMessaging : JObject
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        // Completes with the token as a Java string; fails SERVICE_NOT_AVAILABLE offline.
        public Android.Gms.Tasks.Task GetToken()
        {
            var s = DeviceState.Current;
            return new Android.Gms.Tasks.Task(s.HasInternet
                ? System.Threading.Tasks.Task.Run(() => (JObject)new Java.Lang.String(s.Identity.FcmToken))
                : System.Threading.Tasks.Task.FromException<JObject>(new System.IO.IOException("SERVICE_NOT_AVAILABLE")));
        }
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        private static FirebaseMessagingService _app;

        // The SDK's base does nothing with messages or tokens.
        public virtual void OnMessageReceived(RemoteMessage message) { }
        public virtual void OnNewToken(string token) { }

        // The app's messaging service (its concrete subclass), made once.
        public static FirebaseMessagingService AppService => _app ??= (FirebaseMessagingService)Activator.CreateInstance(
            AppAssemblies.Types().FirstOrDefault(t => t.IsSubclassOf(typeof(FirebaseMessagingService)) && !t.IsAbstract)
            ?? throw new InvalidOperationException("The app has no FirebaseMessagingService"));

        // A message from FCM, handled on the caller's thread.
        public static void Deliver(IDictionary<string, string> data) => AppService.OnMessageReceived(new RemoteMessage(data));

        // FCM issues a new token: kept in the device identity, then OnNewToken.
        public static void DeliverNewToken(string token)
        {
            DeviceState.Current.Identity.FcmToken = token;
            DeviceState.Current.SaveIdentity();
            AppService.OnNewToken(token);
        }
    }
}
