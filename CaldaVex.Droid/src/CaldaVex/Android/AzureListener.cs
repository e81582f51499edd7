/*
 * Receives push messages from Firebase Cloud Messaging and Azure Notification Hubs, and registers
 * this device's hub templates and tags. Both receive callbacks pass the data dictionary to
 * PushHandler. PushHandler either posts a system notification whose tap reopens MainActivityBase
 * with the push JSON, or decodes the JSON and hands it to PushManager with the current app state.
 * Registration builds tags from stored locations, the device ID, the birthday, vendor names and
 * the registration version. It then registers one background and one alert template on a
 * background task and saves the results to PersistentProperties. A new Firebase token forces this
 * registration again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Gms.Extensions;
using Firebase.Messaging;
using CaldaVex.Base;
using CaldaVex.Extensions;
using CaldaVex.Models;
using CaldaVex.PushNotifications;
using CaldaVex.Storage;
using CaldaVex.Views;
using WindowsAzure.Messaging.NotificationHubs;
using System.Threading.Tasks;
using CaldaVex.Droid;
using Newtonsoft.Json;

namespace CaldaVex.Android
{
    public class AzureListener : FirebaseMessagingService, INotificationListener, IPushNotifications
    {
        public AzureListener()
        {
        }

        /// <summary>
        /// Firebase calls this for each incoming message; the service itself serves as the Context
        /// for any notification it posts.
        /// </summary>
        public override void OnMessageReceived(RemoteMessage message)
        {
            Console.WriteLine("Message Received: " + string.Join(", ", message.Data.Keys));
            base.OnMessageReceived(message);
            PushHandler(this, message.Data);
        }

        /// <summary>
        /// Hub registrations are made with the device token, so a new token forces registration
        /// whatever version is stored.
        /// </summary>
        public override void OnNewToken(string token)
        {
            Console.WriteLine("New Token Received");
            base.OnNewToken(token);
            SubscribeToBaseTags(true);
        }

        /// <summary>
        /// Callback from the Notification Hubs SDK; it shares PushHandler with the Firebase path,
        /// so a push follows the same rules whichever route delivers it.
        /// </summary>
        public void OnPushNotificationReceived(Context context, INotificationMessage message)
        {
            Console.WriteLine("Push Received: " + string.Join(", ", message.Data.Keys));
            PushHandler(context, message.Data);
        }

        /// <summary>
        /// Determines what to do the a push notification when received
        /// </summary>
        /// <param name="data"></param>
        private void PushHandler(Context context, IDictionary<string, string> data)
        {
            try
            {

                // Determine the state that the app is in
                var applicationState = GetApplicationState();

                // When the process is not in the foreground and no MainActivityBase is alive
                // (IsAppAlive is cleared in OnDestroy), the push is dropped and nothing is shown
                // or queued.
                if (applicationState == ApplicationState.Background && !MainActivityBase.IsAppAlive)
                    return;

                // Pushes without the JSON payload key are ignored, since both the alert intent and
                // PushManager need that JSON.
                if (!data.TryGetValue(PushNotificationConstants.PushJsonTemplateKey, out string json))
                    return;

                // An alert is shown whenever both a title and a body are present, since Foreground
                // and Background both sort at or below Background; all other pushes are handed to
                // PushManager.
                if (data.TryGetValue(PushNotificationConstants.AlertTitleTemplateKey, out string alertTitle)
                    && data.TryGetValue(PushNotificationConstants.AlertMessageTemplateKey, out string alertBody)
                    && applicationState <= ApplicationState.Background)
                {
                    CreateAlertNotification(context, alertTitle, alertBody, json);
                    return;
                }

                // Reached when the title or body is missing; the JSON is decoded into a
                // PushQueueItem and queued with the state, Foreground or Background.
                PushManager.AddPush(JsonConvert.DeserializeObject<PushQueueItem>(json), applicationState);
            }
            catch (Exception e)
            {
                // Any failure while handling a push is shown to the user rather than thrown, so it
                // cannot break the messaging service; the toast is shown from the main thread.
                Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() => Injection.Resolve<IToast>().ShowToastError(e.Message, ToastLength.Long));
            }
        }

        private void CreateAlertNotification(Context context, string title, string body, string json="")
        {
            var intent = new Intent(context, typeof(MainActivityBase));
            // SingleTop lets a running MainActivityBase receive the tap through OnNewIntent, where
            // ProcessIntent reads the JSON extra back and queues it.
            intent.AddFlags(ActivityFlags.SingleTop);

            // With an empty JSON no extra is added, so a tap only opens the activity.
            if(!string.IsNullOrEmpty(json))
                intent.PutExtra(PushNotificationConstants.NOTIFICATION_JSON_KEY, json);

            // A random ID means each alert is added as its own notification instead of replacing
            // an earlier one; as the request code it gives each alert its own pending intent.
            var id = new Random().Next();
            // OneShot lets the pending intent fire once; Immutable keeps the receiver from filling
            // in or changing the intent.
            var pendingIntent = global::Android.App.PendingIntent.GetActivity(context, id, intent, global::Android.App.PendingIntentFlags.OneShot | global::Android.App.PendingIntentFlags.Immutable);

            // Posts on the channel created by MainActivityBase.CreateNotificationChannel. The
            // vibration pattern alternates off and on times in milliseconds: wait 1000, vibrate
            // 500, pause 500, vibrate 1000. The light blinks green, 3000 ms on and 2000 ms off.
            // Auto-cancel removes the notification once it is tapped.
            var builder = new AndroidX.Core.App.NotificationCompat.Builder(context, MainActivityBase.CHANNEL_ID)
                .SetContentTitle(title)
                .SetSmallIcon(global::Android.Resource.Drawable.IcDialogInfo )
                .SetContentText(body)
                .SetAutoCancel(true)
                .SetShowWhen(false)
                .SetVibrate(new long[] { 1000, 500, 500, 1000 })
                .SetLights(global::Android.Graphics.Color.Green, 3000, 2000)
                .SetContentIntent(pendingIntent);

            var notificationManager = global::Android.App.NotificationManager.FromContext(context);
            notificationManager.Notify(id, builder.Build());
        }

        /// <summary>
        /// Yields only two states: Foreground when Android reports foreground importance, and
        /// Background for every other level, such as visible or service.
        /// </summary>
        private ApplicationState GetApplicationState()
        {
            var myProcess = new global::Android.App.ActivityManager.RunningAppProcessInfo();
            // GetMyMemoryState fills the passed object with this process's current importance.
            global::Android.App.ActivityManager.GetMyMemoryState(myProcess);

            //Application is not in foreground (dead or background)
            if (myProcess.Importance != global::Android.App.Importance.Foreground)
                return ApplicationState.Background;

            //App still exists;
            return ApplicationState.Foreground;
        }

        #region IPushNotifications Implementation
        /// <summary>
        /// Registers only when forced or when the saved PushRegistrationVersion differs from
        /// CurrentPushRegistrationVersion, so a normal start after a successful registration does
        /// nothing. When no locations are passed, the stored location list is used.
        /// </summary>
        private void SubscribeToBaseTags(bool forceRegister = false, List<LocationInfo> locations = null)
        {
            if (forceRegister || PersistentProperties.PushRegistrationVersion != PersistentProperties.CurrentPushRegistrationVersion)
            {
                locations = locations ?? Injection.Resolve<ILocationData>().GetLocationList();
                // Example: locations with GUIDs A and B, a birthday on 5 March and vendor "North
                // Yard" give LocationGuid:A, LocationGuid:B, DeviceId:<id>, DOB:03-05,
                // PushVersion:<current> and Vendor:North-Yard.
                var tags = locations.Select(x => $"LocationGuid:{x.GUID}").ToList();
                tags.Add($"DeviceId:{Injection.Resolve<IDeviceInfo>().GetUniqueIdentifier()}");
                tags.Add($"DOB:{PersistentProperties.DOB.ToString("MM-dd")}");
                tags.Add($"PushVersion:{PersistentProperties.CurrentPushRegistrationVersion}");

                // Vendor tags are added only for vendor users with at least one vendor name.
                if (PersistentProperties.IsVendor && PersistentProperties.ListVendorNames.Count > 0)
                {
                    PersistentProperties.ListVendorNames.ForEach(vendor =>
                    {
                        // Spaces become hyphens, so each vendor name forms a single tag with no
                        // spaces.
                        tags.Add($"Vendor:{vendor.Replace(" ", "-")}");
                    });
                }

                // SubscribeToTags stores the version once the registration has succeeded, so a
                // failed one is made again at the next start.
                SubscribeToTags(tags, true);
            }
        }

        /// <summary>
        /// A null or empty tag list returns without contacting the hub. The work runs on a
        /// thread-pool task that the caller does not await, so this returns before registration
        /// finishes and errors never reach the caller.
        /// </summary>
        private void SubscribeToTags(List<string> listTags, bool doUnregisterExisting = false)
        {
            if (listTags.IsNullOrEmpty()) return;
            TaskEx.FireAndForget(async () => await Task.Run(async () =>
            {
                try
                {
                    var handle = await Firebase.Messaging.FirebaseMessaging.Instance.GetToken();
                    // Registration goes on only when the token is a character sequence; otherwise
                    // nothing is saved and the version stays unchanged.
                    if (handle is IEnumerable<char>)
                    {
                        // Works on a copy of the saved registrations, so PersistentProperties
                        // changes only at the end.
                        var regs = new List<PnsRegistration>(PersistentProperties.AzurePushRegistrations ?? new List<PnsRegistration>());
                        var connectionString = WindowsAzure.Messaging.ConnectionString.CreateUsingSharedAccessKeyWithListenAccess(new Java.Net.URI(PushNotificationConstants.HubUrl), PushNotificationConstants.HubKey);
                        var hub = new WindowsAzure.Messaging.NotificationHub(PushNotificationConstants.HubName, connectionString, global::Android.App.Application.Context);
                        // When asked to, every stored handle is unregistered at the hub and the
                        // local list emptied, so both templates below are registered anew.
                        if (doUnregisterExisting)
                        {
                            await UnregisterDeviceForPush();
                            regs = new List<PnsRegistration>();
                        }

                        // Each template is registered only when no saved registration has its
                        // name, so repeated calls without unregistering never add it twice.
                        if (!regs.Any(x => x.TemplateName == PushNotificationConstants.BackgroundNotificationPushTemplateName))
                        {
                            // Append yields a new sequence and leaves listTags unchanged, so this
                            // registration carries only the extra "background" tag and the alert
                            // one only "alert".
                            var backgroundRegistration = hub.RegisterTemplate(handle.ToString(), PushNotificationConstants.BackgroundNotificationPushTemplateName, PushNotificationConstants.BackgroundNotificationPushTemplate, listTags.Append("background").ToArray());
                            regs.Add(new PnsRegistration
                            {
                                RegistrationId = backgroundRegistration.RegistrationId,
                                PNSHandle = backgroundRegistration.PNSHandle,
                                Tags = backgroundRegistration.Tags,
                                TemplateName = backgroundRegistration.TemplateName,
                                URI = backgroundRegistration.URI
                            });
                        }

                        if (!regs.Any(x => x.TemplateName == PushNotificationConstants.AlertNotificationPushTemplateName))
                        {
                            var alertRegistration = hub.RegisterTemplate(handle.ToString(), PushNotificationConstants.AlertNotificationPushTemplateName, PushNotificationConstants.AlertNotificationPushTemplate, listTags.Append("alert").ToArray());
                            regs.Add(new PnsRegistration
                            {
                                RegistrationId = alertRegistration.RegistrationId,
                                PNSHandle = alertRegistration.PNSHandle,
                                Tags = alertRegistration.Tags,
                                TemplateName = alertRegistration.TemplateName,
                                URI = alertRegistration.URI
                            });
                        }

                        // Registrations and version are saved only after every hub call in the try
                        // has succeeded.
                        PersistentProperties.AzurePushRegistrations = regs;
                        PersistentProperties.PushRegistrationVersion = PersistentProperties.CurrentPushRegistrationVersion;
                    }
                }
                catch (Exception ex)
                {
                    // Failures are reported through ExceptionCore instead of escaping the
                    // background task.
                    ExceptionCore.SubmitUnhandledException(ex, true);
                }
            }));
        }

        //Called when the push handler is setup
        public Task RegisterDeviceForPush()
        {
            // Not forced, so this registers only when the saved version is out of date; the
            // returned task is already complete while registration may still be running.
            SubscribeToBaseTags();
            return Task.CompletedTask;
        }

        //Called when the push handler is shutdown
        public Task UnregisterDeviceForPush()
        {
            var connectionString = WindowsAzure.Messaging.ConnectionString.CreateUsingSharedAccessKeyWithListenAccess(new Java.Net.URI(PushNotificationConstants.HubUrl), PushNotificationConstants.HubKey);
            var hub = new WindowsAzure.Messaging.NotificationHub(PushNotificationConstants.HubName, connectionString, global::Android.App.Application.Context);

            // With no saved registrations the list is empty and no hub call is made.
            var regs = new List<PnsRegistration>(PersistentProperties.AzurePushRegistrations ?? new List<PnsRegistration>());

            // Each saved registration's PNS handle has all its hub registrations removed. The
            // saved list itself is left in place; SubscribeToTags replaces it after registering
            // again.
            regs.ForEach(reg =>
            {
                hub.UnregisterAll(reg.PNSHandle);
            });

            return Task.CompletedTask;
        }

        /// <summary>
        /// Forced, so the tags are rebuilt from the given locations and both registrations are
        /// replaced even when the version is current.
        /// </summary>
        public Task RegisterForLocations(List<LocationInfo> locations)
        {
            SubscribeToBaseTags(true, locations);
            return Task.CompletedTask;
        }
        #endregion
    }
}
