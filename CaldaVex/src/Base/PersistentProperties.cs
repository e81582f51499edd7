/*
 * Exposes app-wide settings as static members. Most are backed by Xamarin.Essentials Preferences
 * with nameof(property) as the key, so renaming a property points it at a new, empty key and its
 * old stored value is no longer read. Each getter returns its default while its key is absent. The
 * nullable ones treat the key's presence as the value existing, and assigning null removes the
 * key. CheckInLocation, Raffles, the push queue and handlers and ChooserTabMaxWidth live only in
 * memory and start over each launch, and ShoppingCarts calls ShoppingCart.GetShoppingCarts on
 * every read.
 */
using CaldaVex.Extensions;
using CaldaVex.Models;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CaldaVex.Base
{
    /// <summary>
    /// App settings stored in Xamarin.Essentials Preferences under each property's own name, plus
    /// some values that are held only in memory; the ApplicationProperties part keeps its values in
    /// Application.Properties.
    /// </summary>
    public static partial class PersistentProperties
    {

        /// <summary>
        /// Reads false until something sets it.
        /// </summary>
        public static bool NotificationsEnabled {
            get => Preferences.Get(nameof(NotificationsEnabled), false);
            set => Preferences.Set(nameof(NotificationsEnabled), value);

        }

        /// <summary>
        /// Stored flag, false until first set.
        /// </summary>
        public static bool AppBeingUsed {
            get => Preferences.Get(nameof(AppBeingUsed), false);
            set => Preferences.Set(nameof(AppBeingUsed), value);
        }
        /// <summary>
        /// When this device checked in.
        /// </summary>
        public static DateTime CheckInDateTime {
            // Returns DateTime.MinValue until a check-in time has been stored, so callers can
            // compare against MinValue to detect that none exists.
            get => Preferences.Get(nameof(CheckInDateTime), DateTime.MinValue);
            set => Preferences.Set(nameof(CheckInDateTime), value);
        }

        /// <summary>
        /// The location the user has signed in too
        /// </summary>
        public static LocationInfo CheckInLocation { get; set; } = new LocationInfo();
        /// <summary>
        /// A list of raffles where the user is entered in
        /// </summary>
        public static List<Raffle> Raffles { get; set; } = new List<Raffle>();

        /// <summary>
        /// Global push queue handlers
        /// </summary>      
        public static System.Collections.Generic.Queue<object> QueuePushItems = new System.Collections.Generic.Queue<object>();
        /// <summary>
        /// Held only in memory. PushManager keeps its own separate queue, handler and
        /// OnPushIdChange fields, so assigning these does not change what PushManager does.
        /// </summary>
        public static System.Action<object> OnPushNotification = null;


        public static System.Action OnPushIdChange = null;
        //HACK: Make a global static variable for tab(s) to choose width from when spacers are used.
        public static double ChooserTabMaxWidth = 0.0;
        /// <summary>
        /// Returns an empty string until a value is stored.
        /// </summary>
        public static string DeviceId {
            get => Preferences.Get(nameof(DeviceId), "");
            set => Preferences.Set(nameof(DeviceId), value);
        }
        /// <summary>
        /// Falls back to "LIVE" when nothing has been stored.
        /// </summary>
        public static string AppEnviroment {
            get => Preferences.Get(nameof(AppEnviroment), "LIVE");
            set => Preferences.Set(nameof(AppEnviroment), value);
        }
        /// <summary>
        /// Falls back to a built-in URL until another is stored; after that, the stored value wins
        /// on every read.
        /// </summary>
        public static string ServiceUrl {
            get => Preferences.Get(nameof(ServiceUrl), "https://shop-service.example/");
            set => Preferences.Set(nameof(ServiceUrl), value);
        }
        /// <summary>
        /// Falls back to a built-in value until one is stored.
        /// </summary>
        public static string GlobalLeaflyId {
            get => Preferences.Get(nameof(GlobalLeaflyId), "<GLOBAL_LEAFLY_ID>");
            set => Preferences.Set(nameof(GlobalLeaflyId), value);
        }
        /// <summary>
        /// Empty until set; LeaflySecret below follows the same rule.
        /// </summary>
        public static string LeaflyClientId {
            get => Preferences.Get(nameof(LeaflyClientId), "");
            set => Preferences.Set(nameof(LeaflyClientId), value);
        }
        public static string LeaflySecret {
            get => Preferences.Get(nameof(LeaflySecret), "");
            set => Preferences.Set(nameof(LeaflySecret), value);
        }

        /// <summary>
        /// Kept as a string, so any parsing or formatting is left to callers.
        /// </summary>
        public static string DeviceTimeUsed {
            get => Preferences.Get(nameof(DeviceTimeUsed), "");
            set => Preferences.Set(nameof(DeviceTimeUsed), value);
        }
        /// <summary>
        /// Read-only and not kept in Preferences: each read calls ShoppingCart.GetShoppingCarts
        /// again, so hold on to the result if it is used several times.
        /// </summary>
        public static Dictionary<(string,int,int), int?> ShoppingCarts {
            get {
                return ShoppingCart.GetShoppingCarts(); 
            }
        }
        /// <summary>
        /// Defaults to double.MaxValue, so any finite number compared against it is smaller until a
        /// real value is saved.
        /// </summary>
        public static double DevicePauseSeconds {
            get => Preferences.Get(nameof(DevicePauseSeconds), double.MaxValue);
            set => Preferences.Set(nameof(DevicePauseSeconds), value);
        }
        public static bool InventoryAreYouStillShopping {
            get => Preferences.Get(nameof(InventoryAreYouStillShopping), false);
            set => Preferences.Set(nameof(InventoryAreYouStillShopping), value);
        }

        /// <summary>
        /// Returns -1 when no status has been saved.
        /// </summary>
        public static int InventorySaveStatus {
            get => Preferences.Get(nameof(InventorySaveStatus), -1);
            set => Preferences.Set(nameof(InventorySaveStatus), value);
        }
        /// <summary>
        /// Null when the key is absent; the MinValue fallback passed to Get is never returned,
        /// because the key is checked first. Setting null removes the key instead of storing a
        /// sentinel.
        /// </summary>
        public static DateTime? InventoryHasShown {
            get => Preferences.ContainsKey(nameof(InventoryHasShown)) ? Preferences.Get(nameof(InventoryHasShown), DateTime.MinValue) : null;
            set {
                if (value.HasValue)
                    Preferences.Set(nameof(InventoryHasShown), value.Value);
                else
                    Preferences.Remove(nameof(InventoryHasShown));
            }
        }
        /// <summary>
        /// Same present-or-null pattern as InventoryHasShown, holding a long; storing
        /// DateTime.Now.Ticks reads back as that long, and after it is set to null a read gives
        /// null.
        /// </summary>
        public static long? NotificationDismissedTicks {
            get => Preferences.ContainsKey(nameof(NotificationDismissedTicks)) ? Preferences.Get(nameof(NotificationDismissedTicks), 0L) : null;
            set {
                if (value.HasValue)
                    Preferences.Set(nameof(NotificationDismissedTicks), value.Value);
                else
                    Preferences.Remove(nameof(NotificationDismissedTicks));
            }
        }
        /// <summary>
        /// Same present-or-null pattern; set it to null to clear it.
        /// </summary>
        public static long? AfterNotificationResponseTicks {
            get => Preferences.ContainsKey(nameof(AfterNotificationResponseTicks)) ? Preferences.Get(nameof(AfterNotificationResponseTicks), 0L) : null;
            set {
                if (value.HasValue)
                    Preferences.Set(nameof(AfterNotificationResponseTicks), value.Value);
                else
                    Preferences.Remove(nameof(AfterNotificationResponseTicks));
            }
        }



    }
}
