// Stand-in for Xamarin.Essentials Geolocation (Geolocation, GeolocationRequest, GeolocationAccuracy,
// Location, FeatureNotSupportedException, FeatureNotEnabledException): the fix is the device
// state's GPS position. As on a phone: no location permission → PermissionException, no location
// hardware → FeatureNotSupportedException, GPS switched off → FeatureNotEnabledException for a
// current fix and null for the last known one.
using System;
using System.Threading;
using System.Threading.Tasks;
using DeviceStandIn;

namespace Xamarin.Essentials
{
    public class FeatureNotSupportedException : InvalidOperationException
    {
        public FeatureNotSupportedException(string message) : base(message) { }
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException(string message) : base(message) { }
    }

    public enum GeolocationAccuracy { Default, Lowest, Low, Medium, High, Best }

    public class GeolocationRequest
    {
        public GeolocationRequest() { }
        public GeolocationRequest(GeolocationAccuracy accuracy) => DesiredAccuracy = accuracy;
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout) : this(accuracy) => Timeout = timeout;

        public GeolocationAccuracy DesiredAccuracy { get; set; } = GeolocationAccuracy.Default;
        public TimeSpan Timeout { get; set; }
    }

    /// <summary>
    /// The Xamarin.Essentials Location also carries a timestamp, accuracy and altitude. This stub
    /// keeps only latitude and longitude.
    /// </summary>
    public class Location
    {
        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public static class Geolocation
    {
        public static Task<Location> GetLastKnownLocationAsync()
        {
            var state = DeviceState.Current;
            new Permissions.LocationWhenInUse().EnsureGranted();
            if (!state.HasLocationHardware) throw new FeatureNotSupportedException("This device has no location hardware.");
            return Task.FromResult(state.Gps is { } fix ? new Location(fix.Latitude, fix.Longitude) : null);
        }

        public static Task<Location> GetLocationAsync() => GetLocationAsync(new GeolocationRequest(), CancellationToken.None);
        public static Task<Location> GetLocationAsync(GeolocationRequest request) => GetLocationAsync(request, CancellationToken.None);

        public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));
            cancelToken.ThrowIfCancellationRequested();
            var state = DeviceState.Current;
            new Permissions.LocationWhenInUse().EnsureGranted();
            if (!state.HasLocationHardware) throw new FeatureNotSupportedException("This device has no location hardware.");
            var fix = state.Gps ?? throw new FeatureNotEnabledException("Location services are not enabled on device.");
            // This stub ignores DesiredAccuracy and Timeout, and checks the token only once,
            // before the fix is read. Xamarin.Essentials uses all three while it waits for a fix.
            return Task.FromResult(new Location(fix.Latitude, fix.Longitude));
        }
    }
}
