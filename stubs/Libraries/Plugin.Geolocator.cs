// Stand-in for Plugin.Geolocator (Xam.Plugin.Geolocator): CrossGeolocator.Current answers from the
// device state. IsGeolocationAvailable means the phone has location hardware at all, not that GPS
// is switched on (the plugin's IsGeolocationEnabled, which the app does not call).
using System;
using DeviceStandIn;

namespace Plugin.Geolocator.Abstractions
{
    public interface IGeolocator
    {
        bool IsGeolocationAvailable { get; }
    }
}

namespace Plugin.Geolocator
{
    using Plugin.Geolocator.Abstractions;

    public static class CrossGeolocator
    {
        static readonly Lazy<IGeolocator> Implementation = new Lazy<IGeolocator>(() => new GeolocatorImplementation());

        /// <summary>Whether this platform has an implementation (the stand-in phone has one).</summary>
        public static bool IsSupported => Implementation.Value != null;

        public static IGeolocator Current => Implementation.Value ?? throw new NotImplementedException("Plugin.Geolocator has no implementation on this platform.");
    }

    public class GeolocatorImplementation : IGeolocator
    {
        public bool IsGeolocationAvailable => DeviceState.Current.HasLocationHardware;
    }
}
