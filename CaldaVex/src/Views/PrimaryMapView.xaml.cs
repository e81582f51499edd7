/*
 * Wraps a Xamarin.Forms map in a view whose bindable properties let a view model drive it.
 * Assigning a LocationInfo to MapMovePosition fires a change handler that centers the map on that
 * point and adds a pin labeled with the location's name and street address. MapPositions is a
 * two-way bindable collection of positions. History is a plain holder for a name, a move position
 * and a list of positions.
 */
using Newtonsoft.Json;
using CaldaVex.Models;
using System;
using System.Collections.ObjectModel;
using System.Net.Cache;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace CaldaVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrimaryMapView : ContentView
    {
        public static readonly BindableProperty MapPositionsProperty = BindableProperty.Create(
         nameof(MapPositions),
         typeof(ObservableCollection<Position>),
         typeof(PrimaryMapView), defaultBindingMode: BindingMode.TwoWay, propertyChanged: null);
        public ObservableCollection<Position> MapPositions
        {
            get => (ObservableCollection<Position>)GetValue(MapPositionsProperty);
            set => SetValue(MapPositionsProperty, value);
        }

        public static readonly BindableProperty MapMovePositionProperty = BindableProperty.Create(
            nameof(MapMovePosition),
            typeof(LocationInfo),
            typeof(PrimaryMapView),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: MapMoveChangeValue);
        public LocationInfo MapMovePosition
        {
            get => (LocationInfo)GetValue(MapMovePositionProperty);
            set => SetValue(MapMovePositionProperty, value);
        }

        /// <summary>
        /// Runs on each change of MapMovePosition, and a null or non-LocationInfo value does
        /// nothing. Pins pile up, because each new location adds a pin and earlier pins stay.
        /// </summary>
        static void MapMoveChangeValue(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is PrimaryMapView mapView 
                && newValue is LocationInfo location)
            {
                var pos = new Position(location.Latitude, location.Longitude);
                // A half-mile radius around the point shows about one mile across.
                mapView.maps.MoveToRegion(MapSpan.FromCenterAndRadius(pos, Distance.FromMiles(0.5)));
                mapView.maps.Pins.Add(new Pin
                {
                    Label = location.Name,
                    Address = location.StreetAddress,
                    Type = PinType.Place,
                    Position = pos,
                });
            }
        }

        public PrimaryMapView()
        {
            // Builds the maps control from the XAML, which the change handler reaches through
            // mapView.maps.
            InitializeComponent();
        }
    }


    public class History
    {
        public string Name { get; set; }
        public Position MovePosition { get; set; }
        public ObservableCollection<Position> positionList { get; set; } = new ObservableCollection<Position>();
    }
}
