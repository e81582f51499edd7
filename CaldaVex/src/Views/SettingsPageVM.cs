/*
 * Settings screen view model: it loads the stored push registration and the location list, builds
 * one toggle row per location, and on save registers push for rows whose two flags are both on. It
 * then stores the vendor flag and reloads the rows. Profile fields (phone, email, name, date of
 * birth) take their first value from PersistentProperties and write every change straight back.
 * PnsRegistration carries the registration, whose Tags are turned into LocationPushEnabled rows on
 * each load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using CaldaVex.Base;
using CaldaVex.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing;
using ZXing.Common;
using ZXing.Net.Mobile.Forms;
using Page = Xamarin.Forms.Page;

namespace CaldaVex.Views
{
    public class SettingsPageVM : ViewModelBase
    {
        public PnsRegistration AlertTemplateRegistration
        {
            get => GetBindableProperty(() => AlertTemplateRegistration, new PnsRegistration());
            set => SetBindableProperty(() => AlertTemplateRegistration, value);
        }

        /// <summary>
        /// Reads the device's unique identifier and pushes a popup showing it as text and as a 500
        /// by 500 QR code. The Close button pops the topmost popup, which is this one.
        /// </summary>
        public IAsyncCommand ShowDeviceId => SetCommandReentranceBlockAsync(() => ShowDeviceId, async () =>
        {
            string deviceId  = Injection.Resolve<IDeviceInfo>().GetUniqueIdentifier();
            var barcode = new ZXingBarcodeImageView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BarcodeFormat = ZXing.BarcodeFormat.QR_CODE,
                BarcodeOptions =
                {
                    Width = 500,
                    Height = 500
                },
                WidthRequest = 500,
                HeightRequest = 500,
                BarcodeValue = deviceId
            };
            var stackLayout = new StackLayout() {HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, BackgroundColor = Color.White};
            var button = new Button
            {
                Text = "Close", BackgroundColor = Color.Red
            };

            button.Clicked += (a, b) =>
            {
                PopupNavigation.Instance.PopAsync();
            };
            stackLayout.Children.Add(new Label{Text = deviceId});
            stackLayout.Children.Add(barcode);
            stackLayout.Children.Add(button);
            await PopupNavigation.Instance.PushAsync(new PopupPage{Content = stackLayout});
        });

        /// <summary>
        /// Only rows with both IsAlertEnabled and IsBackgroundEnabled set are sent. For example,
        /// rows A (on, on) and B (on, off) register A alone. Each LocationInfo is blank apart from
        /// its GUID, so the GUID is the only value passed on.
        /// </summary>
        public IAsyncCommand SaveCommand => SetCommandReentranceBlockAsync(() => SaveCommand, async () =>
        {
            var locations = AlertTemplateRegistration.ListTagLocationNames.Where(x => x.IsAlertEnabled && x.IsBackgroundEnabled).Select(x => new LocationInfo("", "", "",  "", "",
                "", "", 0, 0, "", "") {GUID = x.GUID}).ToList();
            await Injection.Resolve<IPushNotifications>().RegisterForLocations(locations);
            // Must come before LoadData. LoadData ends by reading IsVendor back from
            // PersistentProperties, so the reversed order would replace the user's choice with the
            // old stored value.
            PersistentProperties.IsVendor = IsVendor;
            // Rebuilds the rows from stored state, so the screen shows what was kept rather than
            // the toggles as last edited.
            LoadData();
            Injection.Resolve<IToast>().ShowToastSuccess("Done!", ToastLength.Short);
        });

        public bool IsVendor
        {
            get => GetBindableProperty(() => IsVendor, false);
            set => SetBindableProperty(() => IsVendor, value);
        }

        /// <summary>
        /// The getter's default is the stored phone. The setter updates the bound value and
        /// persists it at once, with no separate save step.
        /// </summary>
        public string UserPhone
        {
            get => GetBindableProperty(() => UserPhone, PersistentProperties.UserPhone); 
            set
            {
                SetBindableProperty(() => UserPhone, value); 
                PersistentProperties.UserPhone = value;
            }
        }

        public string UserEmail
        {
            get => GetBindableProperty(() => UserEmail, PersistentProperties.UserEmail); 
            set
            {
                SetBindableProperty(() => UserEmail, value); 
                PersistentProperties.UserEmail = value;
            }
        }

        public string UserName
        {
            get => GetBindableProperty(() => UserName, PersistentProperties.UserName); 
            set
            {
                SetBindableProperty(() => UserName, value); 
                PersistentProperties.UserName = value;
            }
        }

        /// <summary>
        /// Follows the same pattern as the other profile fields: the stored value is the default
        /// and each set is persisted immediately.
        /// </summary>
        public DateTime DOB
        {
            get => GetBindableProperty(() => DOB, PersistentProperties.DOB);
            set
            {
                SetBindableProperty(() => DOB, value);
                PersistentProperties.DOB = value;
            }
        }

        /// <summary>
        /// Base runs first, then LoadData. Raising change notifications makes bound views re-read
        /// the three profile fields, which may have been changed in storage since the last display.
        /// </summary>
        public override async Task OnAppearing()
        {
            await base.OnAppearing();
            LoadData();
            RaisePropertyChanged(nameof(UserPhone));
            RaisePropertyChanged(nameof(UserEmail));
            RaisePropertyChanged(nameof(UserName));
        }

        /// <summary>
        /// Builds rows in two passes: first from the registration's tags, then for every location
        /// that has no row yet. The registration object is replaced on each call.
        /// </summary>
        private void LoadData()
        {
            AlertTemplateRegistration = PersistentProperties.GetAlertRegistration(); 
            // This list is the lookup for both passes. Both flags of a tag row come from the same
            // stored per-location value, so a tag row starts with both on or both off.
            var locations = Injection.Resolve<ILocationData>().GetLocationList();
            // Tags of the form "LocationGuid:<guid>" become rows; the part after the first colon
            // is matched to a location by GUID. A tag whose GUID is not in the location list
            // gets no row.
            AlertTemplateRegistration.ListTagLocationNames = AlertTemplateRegistration.Tags.Where(x => x.Contains("LocationGuid") && locations.Any(y => y.GUID == x.Split(':')[1])).Select(x => new LocationPushEnabled()
            {
                GUID = x.Split(':')[1], 
                LocationName = locations.FirstOrDefault(y => y.GUID == x.Split(':')[1]).Name, 
                IsAlertEnabled = PersistentProperties.IsAlertPushEnabled(locations.FirstOrDefault(y => y.GUID == x.Split(':')[1])),
                IsBackgroundEnabled = PersistentProperties.IsAlertPushEnabled(locations.FirstOrDefault(y => y.GUID == x.Split(':')[1]))
            }).ToList();

            // Adds a row with both flags off for each location not yet listed. For example,
            // locations {A, B, C} with tags {"LocationGuid:A"} give a tag row for A and off rows
            // for B and C. Every location therefore ends with at least one row.
            locations.FindAll(x => !(AlertTemplateRegistration?.ListTagLocationNames?.Any(y => y.GUID == x.GUID) ?? false))
                .ForEach(x =>
                {
                    AlertTemplateRegistration.ListTagLocationNames.Add(new LocationPushEnabled
                    {
                        GUID = x.GUID, 
                        LocationName = x.Name, 
                        IsAlertEnabled = false, 
                        IsBackgroundEnabled = false
                    });
                });
            IsVendor = PersistentProperties.IsVendor;
        }
    }

    /// <summary>
    /// Bindable holder for a push registration. Its Tags hold the location subscriptions that
    /// LoadData turns into rows.
    /// </summary>
    public class PnsRegistration : ExtendedBindableObject
    {
        public string RegistrationId
        {
            get => GetBindableProperty<string>(() => RegistrationId);
            set => SetBindableProperty(() => RegistrationId, value);
        }

        public string PNSHandle
        {
            get => GetBindableProperty<string>(() => PNSHandle);
            set => SetBindableProperty(() => PNSHandle, value);
        }

        /// <summary>
        /// An empty list is the default, so LoadData's Where gets an empty list rather than null
        /// when no tags are stored.
        /// </summary>
        public IList<string> Tags    
        {
            get => GetBindableProperty<IList<string>>(() => Tags, new List<string>());
            set => SetBindableProperty(() => Tags, value);
        }

        public string TemplateName
        {
            get => GetBindableProperty<string>(() => TemplateName);
            set => SetBindableProperty(() => TemplateName, value);
        }

        public string URI
        {
            get => GetBindableProperty<string>(() => URI);
            set => SetBindableProperty(() => URI, value);
        }

        /// <summary>
        /// Left out of JSON. It is derived from Tags in LoadData and kept only for binding the
        /// toggles.
        /// </summary>
        [JsonIgnore]public List<LocationPushEnabled> ListTagLocationNames
        {
            get => GetBindableProperty(() => ListTagLocationNames, new List<LocationPushEnabled>());
            set => SetBindableProperty(() => ListTagLocationNames, value);
        }
    }

    public class LocationPushEnabled : ExtendedBindableObject
    {
        public string LocationName
        {
            get => GetBindableProperty<string>(() => LocationName);
            set => SetBindableProperty(() => LocationName, value);
        }

        public bool IsAlertEnabled
        {
            get => GetBindableProperty(()=>IsAlertEnabled, false);
            set => SetBindableProperty(() => IsAlertEnabled, value);
        }

        public bool IsBackgroundEnabled
        {
            get => GetBindableProperty(()=>IsBackgroundEnabled, false);
            set => SetBindableProperty(() => IsBackgroundEnabled, value);
        }

        /// <summary>
        /// True only when both flags are true. Setting it writes the same value to both. For
        /// example, alert on and background off reads false, and setting true turns both on.
        /// </summary>
        public bool IsPushEnabled
        {
            get => GetBindableProperty(() => IsAlertEnabled, false) && GetBindableProperty(() => IsBackgroundEnabled, false);
            set
            {
                SetBindableProperty(() => IsAlertEnabled, value);
                SetBindableProperty(() => IsBackgroundEnabled, value);
            }
        }

        /// <summary>
        /// Plain property rather than a bindable one. It is the key that LoadData matches tags and
        /// locations on and that SaveCommand passes on.
        /// </summary>
        public string GUID { get; set; }
    }
}
