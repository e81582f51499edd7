/*
 * Base activity that starts the Xamarin.Forms app, initializes its libraries, creates the alert
 * notification channel, asks for notification permission and starts push registration. While it
 * exists it marks the process alive for AzureListener. When a tapped alert brings it back, it
 * reads the push JSON from the intent and queues it with PushManager.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Firebase.Messaging;
using CaldaVex.Base;
using CaldaVex.PushNotifications;
using CaldaVex.Views;
using System;
using Newtonsoft.Json;

namespace CaldaVex.Droid
{
    /// <summary>
    /// The listed configuration changes, such as size, orientation and UI mode, are handled by the
    /// running activity instead of recreating it.
    /// </summary>
    [Activity(Label = "CaldaVex", Icon = "@mipmap/ic_launcher", Theme = "@style/MainTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public abstract class MainActivityBase : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        #region Constants
        #endregion

        #region Constructors and Destructors
        #endregion

        #region Public Properties
        /// <summary>
        /// Channel ID shared with AzureListener.CreateAlertNotification, which needs the channel
        /// created in OnCreate before its notifications can appear.
        /// </summary>
        internal static readonly string CHANNEL_ID = "telvibex-caldavex-channel";
        /// <summary>
        /// Static flag read by AzureListener to decide whether a background push is dropped; it is
        /// true from OnCreate until OnDestroy.
        /// </summary>
        public static bool IsAppAlive = false;
        #endregion

        #region Protected Methods
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            // Libraries are initialized before LoadApplication so the app's pages can use them.
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            Xamarin.FormsMaps.Init(this, savedInstanceState);
            IsAppAlive = true;
            CreateNotificationChannel();
            ZXing.Mobile.MobileBarcodeScanner.Initialize(Application);
            Rg.Plugins.Popup.Popup.Init(this);
            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(false);
            LoadApplication(new App());

            // Each OnCreate asks again while the notification permission is not granted; request
            // code 0 is only forwarded in OnRequestPermissionsResult.
            if (CheckSelfPermission(global::Android.Manifest.Permission.PostNotifications) != Permission.Granted)
            {
                var requestPermissions = new String[] { global::Android.Manifest.Permission.PostNotifications };
                RequestPermissions(requestPermissions, 0);
            }

            // Runs after LoadApplication; the returned task is not awaited.
            Injection.Resolve<IPushNotifications>().RegisterDeviceForPush();
        }

        public void CreateNotificationChannel()
        {
            var channel = new global::Android.App.NotificationChannel(CHANNEL_ID, "Alert Notification", global::Android.App.NotificationImportance.Default)
            {
                Description = "Sends alerts that appears as notifications."
            };

            var notificationManager = global::Android.App.NotificationManager.FromContext(this);
            notificationManager.CreateNotificationChannel(channel);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            IsAppAlive = false;
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // Reached when a tapped alert reopens this running activity, since its intent carries
            // SingleTop.
            ProcessIntent(intent);
        }

        public void ProcessIntent(Intent intent)
        {
            if (intent.Extras != null)
            {
                // Extract the push notification string that CreateAlertNotification put in
                var json = intent.GetStringExtra(PushNotificationConstants.NOTIFICATION_JSON_KEY);
                // Intents without the JSON extra, such as a normal launch, queue nothing.
                if (!string.IsNullOrEmpty(json))
                    PushManager.AddPush(JsonConvert.DeserializeObject<PushQueueItem>(json));
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Forwarded so Xamarin.Essentials permission requests receive their results.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }


        #endregion

        #region Private Methods
        #endregion
    }
}
