/*
 * Typed app settings persisted as strings in Xamarin.Forms Application.Current.Properties. Each
 * setting maps to a PersistentPropertyKeys member whose lowercased name is the storage key, and
 * GetString and SetString do that lookup. Typed helpers convert bools, versions, dates and JSON
 * lists to and from strings, and fall back to a default when a value is missing or does not parse.
 * The push helpers search the stored PnsRegistration list for a template and its location tags.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using System.Collections.Generic;
using Newtonsoft.Json;
using CaldaVex.Views;
using CaldaVex.Models;
using CaldaVex.PushNotifications;
using System.Threading.Tasks;

namespace CaldaVex.Base
{
    public static partial class PersistentProperties
    {
        public static bool IsVendor
        {
            get { return GetBool(PersistentPropertyKeys.IsVendor); }
            set { SetBool(PersistentPropertyKeys.IsVendor, value); }
        }

        public static string UserPhone
        {
            get { return GetString(PersistentPropertyKeys.PhoneNumber); }
            set { SetString(PersistentPropertyKeys.PhoneNumber, value); }
        }

        public static string UserEmail
        {
            get { return GetString(PersistentPropertyKeys.Email); }
            set { SetString(PersistentPropertyKeys.Email, value); }
        }

        public static string UserName
        {
            get { return GetString(PersistentPropertyKeys.UserName); }
            set { SetString(PersistentPropertyKeys.UserName, value); }
        }

        public static DateTime DOB
        {
            get
            {
                // Uses DateTime.TryParse with the current culture, so an unset or unparseable
                // value reads as DateTime.MinValue.Date instead of throwing.
                if (DateTime.TryParse(GetString(PersistentPropertyKeys.DOB), out DateTime res))
                {
                    return res;
                }
                else
                {
                    return DateTime.MinValue.Date;
                }
            }
            // Stored via ToShortDateString in the current culture, so any time of day is dropped
            // and the value reads back at midnight.
            set { SetString(PersistentPropertyKeys.DOB, value.ToShortDateString()); }
        }

        /// <summary>
        /// Like every string setting here, an unset hub value reads as an empty string rather than
        /// null.
        /// </summary>
        public static string PushHubUrl
        {
            get
            {
                return GetString(PersistentPropertyKeys.PushHubURL);
            }
            set
            {
                SetString(PersistentPropertyKeys.PushHubURL, value);
            }
        }

        public static string PushHubKey
        {
            get
            {
                return GetString(PersistentPropertyKeys.PushHubKey);
            }
            set
            {
                SetString(PersistentPropertyKeys.PushHubKey, value);
            }
        }

        public static string PushHubName
        {
            get
            {
                return GetString(PersistentPropertyKeys.PushHubName);
            }
            set
            {
                SetString(PersistentPropertyKeys.PushHubName, value);
            }
        }

        /// <summary>
        /// Current Push Handle registration version.
        /// Basically works like a schema version for notification registrations.
        /// If you made some change in your app setup for which you need to update device push registoration,
        /// just increment the version
        //  Incremnting the version will invalidate existing device registration and new regitraion for each device will be created.
        /// </summary>
        public static Version CurrentPushRegistrationVersion => new Version(4, 0, 0, 0);

        /// <summary>
        /// When last time push handle was registered for particular version.
        /// </summary>
        public static Version PushRegistrationVersion
        {
            get
            {
                return GetVersion(PersistentPropertyKeys.PushRegistrationVersion);
            }
            set
            {
                SetVersion(PersistentPropertyKeys.PushRegistrationVersion, value);
            }
        }

        
        /// <summary>
        /// Returns the handle returned by Azure PNS registration SDK
        /// To be used for unregistering pns for OLD devices
        /// </summary>
        public static List<PnsRegistration> AzurePushRegistrations
        {
            // Unlike ListVendorNames and ListVendors there is no empty-list fallback, which is why
            // the lookup helpers below reach this through ?.
            get
            {
                return JsonConvert.DeserializeObject<List<PnsRegistration>>(GetString(PersistentPropertyKeys.AzurePnsHandle));
            }
            set
            {
                // The whole list is serialized to JSON and replaces the stored string; a null list
                // is written as the JSON text null.
                SetString(PersistentPropertyKeys.AzurePnsHandle, JsonConvert.SerializeObject(value));
            }
        }

        public static List<string> ListVendorNames
        {
            get
            {
                // The ?? gives callers an empty list rather than null whenever deserialization
                // yields null.
                return JsonConvert.DeserializeObject<List<string>>(GetString(PersistentPropertyKeys.ListVendorNames)) ?? new List<string>();
            }
            set
            {
                SetString(PersistentPropertyKeys.ListVendorNames, JsonConvert.SerializeObject(value));
            }
        }

        public static List<Vendor> ListVendors
        {
            get
            {
                // Same JSON pattern with an empty-list fallback as ListVendorNames, applied to
                // whole Vendor objects.
                return JsonConvert.DeserializeObject<List<Vendor>>(GetString(PersistentPropertyKeys.ListVendors)) ?? new List<Vendor>();
            }
            set
            {
                SetString(PersistentPropertyKeys.ListVendors, JsonConvert.SerializeObject(value));
            }
        }

        /// <summary>
        /// Takes the first stored registration whose TemplateName matches the alert template.
        /// Returns a new default PnsRegistration instead of null when the list is missing or has no
        /// match.
        /// </summary>
        public static PnsRegistration GetAlertRegistration()
        {
            return AzurePushRegistrations?.FirstOrDefault(x => x.TemplateName == PushNotificationConstants.AlertNotificationPushTemplateName) ?? new PnsRegistration();
        }

        /// <summary>
        /// Background-template counterpart of GetAlertRegistration, with the same fallback that
        /// never returns null.
        /// </summary>
        public static PnsRegistration GetBackgroundRegistration()
        {
            return AzurePushRegistrations?.FirstOrDefault(x => x.TemplateName == PushNotificationConstants.BackgroundNotificationPushTemplateName) ?? new PnsRegistration();
        }

        public static bool IsAlertPushEnabled(LocationInfo location)
        {
            // True when the alert registration has a tag whose second colon-separated segment
            // equals location.GUID, e.g. tag "x:abc" matches GUID "abc". False when there is no
            // stored list or no alert registration.
            return AzurePushRegistrations?.FirstOrDefault(x => x.TemplateName == PushNotificationConstants.AlertNotificationPushTemplateName)?.Tags.Any(tag => tag.Split(':')[1] == location.GUID) ?? false;
        }

        public static bool IsBackgroundPushEnabled(LocationInfo location)
        {
            // Same tag rule as IsAlertPushEnabled, applied to the background template.
            return AzurePushRegistrations?.FirstOrDefault(x => x.TemplateName == PushNotificationConstants.BackgroundNotificationPushTemplateName)?.Tags.Any(tag => tag.Split(':')[1] == location.GUID) ?? false;
        }

		public static Task ClearAll()
        {
			// Clears every key in Application.Properties, including push registrations. The
			// Preferences settings, the in-memory LogSessionGuid and GetDeviceID are not affected.
			Application.Current.Properties.Clear();
			return Application.Current.SavePropertiesAsync();
		}

		/// <summary>
		/// Resets the value to the same empty string the property starts with.
		/// </summary>
		public static void ClearLogSessionGuid()
		{
			LogSessionGuid = "";
		}

		/// <summary>
		/// A guid used for log correlation.
		/// </summary>
		public static string LogSessionGuid { get; set; } = "";

		/// <summary>
		/// A callback that determines how to get a unique identifier for the device.
		/// </summary>
		public static Func<string> GetDeviceID { get; set; } = null;

		/// <summary>
		/// Member names, not numeric values, become storage keys through ToString and ToLower, e.g.
		/// PushHubURL is stored as "pushhuburl". Renaming a member changes its key and leaves
		/// earlier saved data unread, while reordering members has no effect.
		/// </summary>
		enum PersistentPropertyKeys
        {
            AzurePnsHandle,
            LoginToken,
            PushHubName,
            PushHubKey,
            PushHubURL,
            PushRegistrationVersion,
            ListVendorNames,
            IsVendor,
            PhoneNumber,
            UserName,
            Email,
            DOB,
            ListVendors,
        }


        /// <summary>
        /// Save a property - always saves locally when there is no context
        /// </summary>
        static void SavePersistentProperty(this Application app, string key, string value, bool saveLocal = true)
        {
            // Lowercasing here and in GetPersistentProperty makes keys case-insensitive, so both
            // methods must keep doing it.
            key = key.ToLower();
            // Removing first turns Add, which rejects an existing key, into an overwrite.
            if (app.Properties.ContainsKey(key))
            {
                app.Properties.Remove(key);
            }

            app.Properties.Add(key, value);

            //persist now and async
            if (saveLocal)
            {
                app.SavePropertiesAsync();
            }
        }

        static string GetPersistentProperty(this Application app, string key)
        {
            // A missing key and a stored null both read as an empty string, so callers never get
            // null.
            if (!app.Properties.TryGetValue(key.ToLower(), out object val))
            {
                return "";
            }
            else
            {
                return val?.ToString() ?? "";
            }
        }

        static string GetString(PersistentPropertyKeys key)
        {
            return Application.Current.GetPersistentProperty(key.ToString());
        }

        static void SetString(PersistentPropertyKeys key, string value)
        {
            Application.Current.SavePersistentProperty(key.ToString(), value);
        }

        static long GetLong(PersistentPropertyKeys key)
        {
            // Missing or non-numeric text reads as 0, e.g. both "" and "12a" give 0.
            if (!long.TryParse(GetString(key), out long l))
            {
                return 0;
            }
            else
            {
                return l;
            }
        }
        static void SetLong(PersistentPropertyKeys key, long value)
        {
            SetString(key, value.ToString());
        }

        static bool GetBool(PersistentPropertyKeys key, bool defaultValue = false)
        {
            // Case is ignored on read: "True" and "true" are true, and any other non-empty text is
            // false. Only a missing or empty value falls back to defaultValue.
            var val = GetString(key).ToLower();
            if (string.IsNullOrEmpty(val))
            {
                return defaultValue;
            }
            return val == "true";
        }
        static void SetBool(PersistentPropertyKeys key, bool value)
        {
            // Lowercased, so the stored text is "true" or "false" rather than the "True" that
            // bool.ToString gives.
            SetString(key, value.ToString().ToLower());
        }

        static Version GetVersion(PersistentPropertyKeys key)
        {
            if (!Version.TryParse(GetString(key), out Version v))
            {
                return new Version();
            }
            return v;
        }
        static void SetVersion(PersistentPropertyKeys key, Version value)
        {
            // A null version is stored as null, which GetPersistentProperty reads back as an empty
            // string and GetVersion turns into 0.0.
            SetString(key, value?.ToString());
        }

        static void SetPoint(PersistentPropertyKeys key, Point point)
        {
            // Written as "X,Y", e.g. a point at 3 and 4 becomes "3,4".
            SetString(key, $"{point.X},{point.Y}");
        }
    }
}
