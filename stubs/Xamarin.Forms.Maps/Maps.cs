// Stand-in for Xamarin.Forms.Maps (and its Android init, Xamarin.FormsMaps): the map view and its
// value types as the app uses them, and a Geocoder that reverse-geocodes from a small built-in
// table of real places (the BelriTor stores' towns and a few places around Oregon).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin
{
    public static class FormsMaps
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>Records that maps are set up; the activity and bundle are not needed here.</summary>
        public static void Init(object activity, object bundle) => IsInitialized = true;
    }
}

namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        /// <summary>Latitude is clamped to [-90, 90]; longitude is wrapped into [-180, 180].</summary>
        public Position(double latitude, double longitude)
        {
            Latitude = Math.Min(Math.Max(latitude, -90.0), 90.0);
            Longitude = Math.IEEERemainder(longitude, 360.0);
            if (Longitude == -180.0) Longitude = 180.0;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public override string ToString() => FormattableString.Invariant($"{Latitude}, {Longitude}");
    }

    public struct Distance
    {
        const double MetersPerMile = 1609.344;

        public Distance(double meters) => Meters = meters;

        public double Meters { get; }
        public double Kilometers => Meters / 1000.0;
        public double Miles => Meters / MetersPerMile;

        public static Distance FromMeters(double meters) => new Distance(meters);
        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * 1000.0);
        public static Distance FromMiles(double miles) => new Distance(miles * MetersPerMile);

        internal const double EarthRadiusMeters = 6371008.8;

        /// <summary>Great-circle (haversine) distance.</summary>
        internal static Distance Between(Position a, Position b)
        {
            double rad(double d) => d * Math.PI / 180.0;
            double dLat = rad(b.Latitude - a.Latitude), dLon = rad(b.Longitude - a.Longitude);
            double h = Math.Pow(Math.Sin(dLat / 2), 2)
                       + Math.Cos(rad(a.Latitude)) * Math.Cos(rad(b.Latitude)) * Math.Pow(Math.Sin(dLon / 2), 2);
            return new Distance(2 * EarthRadiusMeters * Math.Asin(Math.Min(1.0, Math.Sqrt(h))));
        }
    }

    /// <summary>A region of the map: a centre and the degrees of latitude and longitude it spans.</summary>
    public sealed class MapSpan
    {
        const double MetersPerDegree = Distance.EarthRadiusMeters * Math.PI / 180.0;

        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = Math.Min(Math.Abs(latitudeDegrees), 90.0);
            LongitudeDegrees = Math.Min(Math.Abs(longitudeDegrees), 180.0);
        }

        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }

        /// <summary>Half the smaller of the span's height and width.</summary>
        public Distance Radius
        {
            get
            {
                double height = LatitudeDegrees * MetersPerDegree;
                double width = LongitudeDegrees * MetersPerDegree * Math.Cos(Center.Latitude * Math.PI / 180.0);
                return new Distance(Math.Min(height, width) / 2);
            }
        }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            double latDegrees = 2 * radius.Meters / MetersPerDegree;
            double cos = Math.Max(Math.Cos(center.Latitude * Math.PI / 180.0), 1e-9);
            return new MapSpan(center, latDegrees, latDegrees / cos);
        }
    }

    public enum PinType
    {
        Generic,
        Place,
        SavedPin,
        SearchResult
    }

    public class Pin
    {
        public string Label { get; set; }
        public string Address { get; set; }
        public PinType Type { get; set; }
        public Position Position { get; set; }
    }

    public class Map : View
    {
        public static readonly BindableProperty TrafficEnabledProperty =
            BindableProperty.Create(nameof(TrafficEnabled), typeof(bool), typeof(Map), false);
        public static readonly BindableProperty MoveToLastRegionOnLayoutChangeProperty =
            BindableProperty.Create(nameof(MoveToLastRegionOnLayoutChange), typeof(bool), typeof(Map), true);
        public static readonly BindableProperty IsShowingUserProperty =
            BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);
        public static readonly BindableProperty HasZoomEnabledProperty =
            BindableProperty.Create(nameof(HasZoomEnabled), typeof(bool), typeof(Map), true);
        public static readonly BindableProperty HasScrollEnabledProperty =
            BindableProperty.Create(nameof(HasScrollEnabled), typeof(bool), typeof(Map), true);
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(Map), null);

        readonly ObservableCollection<Pin> _pins = new ObservableCollection<Pin>();
        MapSpan _visibleRegion;

        public bool TrafficEnabled { get => (bool)GetValue(TrafficEnabledProperty); set => SetValue(TrafficEnabledProperty, value); }
        public bool MoveToLastRegionOnLayoutChange { get => (bool)GetValue(MoveToLastRegionOnLayoutChangeProperty); set => SetValue(MoveToLastRegionOnLayoutChangeProperty, value); }
        public bool IsShowingUser { get => (bool)GetValue(IsShowingUserProperty); set => SetValue(IsShowingUserProperty, value); }
        public bool HasZoomEnabled { get => (bool)GetValue(HasZoomEnabledProperty); set => SetValue(HasZoomEnabledProperty, value); }
        public bool HasScrollEnabled { get => (bool)GetValue(HasScrollEnabledProperty); set => SetValue(HasScrollEnabledProperty, value); }

        /// <summary>
        /// Items the map is bound to. Pins are made from items only through an item template,
        /// which this app never sets, so the items are held and nothing more.
        /// </summary>
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        public IList<Pin> Pins => _pins;

        /// <summary>The region shown: the last one moved to (null before any move).</summary>
        public MapSpan VisibleRegion => _visibleRegion;

        public void MoveToRegion(MapSpan mapSpan)
        {
            _visibleRegion = mapSpan ?? throw new ArgumentNullException(nameof(mapSpan));
            OnPropertyChanged(nameof(VisibleRegion));
        }
    }

    /// <summary>
    /// Reverse geocoding from a built-in table: a position is answered with the nearest place's
    /// address, "City, ST ZIP, USA"; one over 100 km from every place (out at sea) has none.
    /// </summary>
    public class Geocoder
    {
        sealed class Place
        {
            public string City, State, Zip;
            public Position Position;
        }

        static Place P(string city, string state, string zip, double lat, double lon)
            => new Place { City = city, State = state, Zip = zip, Position = new Position(lat, lon) };

        static readonly Place[] Places =
        {
            P("McMinnville", "OR", "97128", 45.2101, -123.1987),
            P("Lincoln City", "OR", "97367", 44.9582, -124.0179),
            P("Astoria", "OR", "97103", 46.1879, -123.8313),
            P("Portland", "OR", "97217", 45.5740, -122.6880),
            P("Veneta", "OR", "97487", 44.0487, -123.3509),
            P("Portland", "OR", "97219", 45.4590, -122.7080),
            P("Portland", "OR", "97204", 45.5186, -122.6794),
            P("Bend", "OR", "97701", 44.0582, -121.3153),
            P("Medford", "OR", "97501", 42.3265, -122.8756),
            P("Pendleton", "OR", "97801", 45.6721, -118.7886),
            P("Seattle", "WA", "98101", 47.6101, -122.3344),
            P("Vancouver", "WA", "98660", 45.6387, -122.6615),
            P("Boise", "ID", "83702", 43.6150, -116.2023),
            P("Sacramento", "CA", "95814", 38.5816, -121.4944),
        };

        public Task<IEnumerable<string>> GetAddressesForPositionAsync(Position position)
        {
            var nearest = Places.OrderBy(p => Distance.Between(p.Position, position).Meters).First();
            IEnumerable<string> addresses = Distance.Between(nearest.Position, position).Meters > 100000 ? new string[0] : new[] { $"{nearest.City}, {nearest.State} {nearest.Zip}, USA" };
            return Task.FromResult(addresses);
        }
    }
}
