/*
 * Uses the device position for two jobs: opening a maps app with directions from the current
 * position to a given address, and checking whether the reverse-geocoded current address contains
 * any code from a list. Both paths ask for when-in-use location permission, then check that
 * location is available, then take a high-accuracy fix. Each fix uses a new
 * CancellationTokenSource kept in cts, which Dispose cancels. Callers share the static Inst, so a
 * later call replaces the source an earlier call used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CaldaVex.Base;
using CaldaVex.Permisions;
using Xamarin.Essentials;
using Xamarin.Forms.Maps;

namespace CaldaVex.Location
{
    public class LocationCore : IDisposable
    {
        public static LocationCore Inst = new LocationCore();
        /// <summary>
        /// Holds only the source from the most recent location request, because each call
        /// overwrites it.
        /// </summary>
        CancellationTokenSource? cts;
        /// <summary>
        /// Problems found along the way, such as refused permission, location turned off or thrown
        /// exceptions, become toasts instead of reaching the caller; a null fix ends without a
        /// toast or a launch.
        /// </summary>
        public async Task TryNavigateToLocationAsync(Models.LocationInfo locationInfo)
        {
            try
            {
                var status = await PermissionCore.Inst.CheckAndRequestPermissionAsync(new Permissions.LocationWhenInUse());
                if (status != PermissionStatus.Granted)
                {
                    Injection.Resolve<IToast>().ShowToastWarning("The apps Location Permission is not granted...", ToastLength.Short);
                    return;
                }

                if (!PermissionCore.Inst.IsLocationAvailable())
                {
                    Injection.Resolve<IToast>().ShowToastWarning("Please turn GPS on and try again...", ToastLength.Short);
                    return;
                }

                var request = new GeolocationRequest(GeolocationAccuracy.High);
                cts = new CancellationTokenSource();
                var location = await Geolocation.GetLocationAsync(request, cts.Token);

                if (location != null)
                {
                    var address = await ReverseGeocodeCurrentLocation(new Position(location.Latitude, location.Longitude));
                    // Invariant formatting keeps a dot as the decimal separator, so a fix at 45.5,
                    // -122.6 gives "45.5,-122.6" in every culture; a comma decimal would break the
                    // comma-separated pair.
                    var latLong = FormattableString.Invariant($"{ location.Latitude},{location.Longitude}");
                    string url;
                    switch(Xamarin.Forms.Device.RuntimePlatform)
                    {
                        case Xamarin.Forms.Device.iOS:
                        {
                            // The destination is built from street, city and state; the start
                            // point is the current coordinates.
                            url = $"http://maps.apple.com/?daddr={Uri.EscapeUriString(locationInfo.StreetAddress)},{Uri.EscapeUriString(locationInfo.City)},+{locationInfo.State}&saddr={latLong}";
                            break;
                        }
                        case Xamarin.Forms.Device.Android:
                        {
                            // Same query on the Google host; here only the street address is
                            // escaped.
                            url = $"http://maps.google.com/?daddr={Uri.EscapeUriString(locationInfo.StreetAddress)},{locationInfo.City},+{locationInfo.State}&saddr={latLong}";
                            break;
                        }
                        // Platforms other than iOS and Android get an error toast, and no maps app
                        // is opened.
                        default:
                        {
                            Injection.Resolve<IToast>().ShowToastError("Unknown device platform...", ToastLength.Short);
                            return;
                        }
                    }
                    
                    await Launcher.OpenAsync(url);
                }
            }
            catch (FeatureNotSupportedException)
            {
                Injection.Resolve<IToast>().ShowToastWarning($"Feature not supported on this device...", ToastLength.Short);
            }
            catch (FeatureNotEnabledException)
            {
                Injection.Resolve<IToast>().ShowToastWarning($"Feature not enabled...", ToastLength.Short);
            }
            catch (PermissionException pEx)
            {
                Injection.Resolve<IToast>().ShowToastWarning($"There was an error: {pEx.Message}", ToastLength.Short);
            }
            catch (Exception ex)
            {
                Injection.Resolve<IToast>().ShowToastWarning($"There was an error: {ex.Message}", ToastLength.Short);
            }
        }

        /// <summary>
        /// Returns false when permission is refused, location is off or no fix arrives; returns
        /// true only when some listed code appears in the address text.
        /// </summary>
        public async Task<bool> IsUserInOregon(List<string> listZipCodes)
        {
            var status = await PermissionCore.Inst.CheckAndRequestPermissionAsync(new Permissions.LocationWhenInUse());
            if (status != PermissionStatus.Granted)
            {
                return false;
            }

            if(!PermissionCore.Inst.IsLocationAvailable())
            {
                return false;
            }
            cts = new CancellationTokenSource();
            var location = await GetLocation(cts);
            if(location == null) return false;
            var address = await ReverseGeocodeCurrentLocation(new Position(location.Latitude, location.Longitude));
            // This is a substring match on the whole address text, so a listed code could also
            // match digits in a street number; no address gives false.
            return address != null && listZipCodes.Any(x => address.Contains(x));
        }

        /// <summary>
        /// Any exception from the request becomes null, so callers test the result for null instead
        /// of catching.
        /// </summary>
        public static async Task<Xamarin.Essentials.Location?> GetLocation(CancellationTokenSource cts)
        {
            try
            {
                var request = new GeolocationRequest(GeolocationAccuracy.High);
                return await Geolocation.GetLocationAsync(request, cts.Token);
            }
            catch(Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Takes the first address the geocoder returns for the position; an empty list gives null.
        /// </summary>
        async Task<string> ReverseGeocodeCurrentLocation(Position position)
        {
            var geocoder = new Geocoder();
            var addressList = await geocoder.GetAddressesForPositionAsync(position);
            return addressList.FirstOrDefault();
        }

        /// <summary>
        /// Cancels the latest location request unless it is already cancelled; does nothing when no
        /// request has been made.
        /// </summary>
        public void Dispose()
        {
            if(cts != null && !cts.IsCancellationRequested)
            {
                cts.Cancel();
            }
        }
    }
}
