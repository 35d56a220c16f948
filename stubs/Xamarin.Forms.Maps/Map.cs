// Stand-in for Xamarin.Forms.Maps: the map view with its pins and shown region, and the geocoder that asks the platform.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Xamarin.Forms.Maps
{
    public enum MapType { Street, Satellite, Hybrid }

    public enum PinType { Generic, Place, SavedPin, SearchResult }

    public struct Position
    {
        /// <summary>
        /// Stores the coordinates as given, while Xamarin.Forms.Maps clamps latitude to -90…90 and
        /// longitude to -180…180, so out-of-range input is kept here.
        /// </summary>
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public static bool operator ==(Position left, Position right) => left.Latitude == right.Latitude && left.Longitude == right.Longitude;
        public static bool operator !=(Position left, Position right) => !(left == right);
        public override bool Equals(object obj) => obj is Position other && this == other;
        public override int GetHashCode() => HashCode.Combine(Latitude, Longitude);
    }

    public struct Distance
    {
        Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * 1000);
    }

    public sealed class MapSpan
    {
        MapSpan(Position center, double radiusMeters)
        {
            Center = center;
            RadiusMeters = radiusMeters;
        }

        public Position Center { get; }

        /// <summary>Distance from the centre to the edge of the span.</summary>
        public double RadiusMeters { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius.Meters);
    }

    public class Pin : Element
    {
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string), typeof(Pin));
        public static readonly BindableProperty AddressProperty = BindableProperty.Create(nameof(Address), typeof(string), typeof(Pin));
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(Position), typeof(Pin), default(Position));
        public static readonly BindableProperty TypeProperty = BindableProperty.Create(nameof(Type), typeof(PinType), typeof(Pin), PinType.Generic);

        public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
        public string Address { get => (string)GetValue(AddressProperty); set => SetValue(AddressProperty, value); }
        public Position Position { get => (Position)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public PinType Type { get => (PinType)GetValue(TypeProperty); set => SetValue(TypeProperty, value); }
    }

    public class Map : View
    {
        public static readonly BindableProperty MapTypeProperty = BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);
        public static readonly BindableProperty IsShowingUserProperty = BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);
        public static readonly BindableProperty HasScrollEnabledProperty = BindableProperty.Create(nameof(HasScrollEnabled), typeof(bool), typeof(Map), true);
        public static readonly BindableProperty HasZoomEnabledProperty = BindableProperty.Create(nameof(HasZoomEnabled), typeof(bool), typeof(Map), true);

        public Map()
        {
        }

        public Map(MapSpan region)
        {
            VisibleRegion = region;
        }

        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public MapType MapType { get => (MapType)GetValue(MapTypeProperty); set => SetValue(MapTypeProperty, value); }
        public bool IsShowingUser { get => (bool)GetValue(IsShowingUserProperty); set => SetValue(IsShowingUserProperty, value); }
        public bool HasScrollEnabled { get => (bool)GetValue(HasScrollEnabledProperty); set => SetValue(HasScrollEnabledProperty, value); }
        public bool HasZoomEnabled { get => (bool)GetValue(HasZoomEnabledProperty); set => SetValue(HasZoomEnabledProperty, value); }

        /// <summary>The region the map shows: the one it was made with or last moved to.</summary>
        public MapSpan VisibleRegion { get; private set; }

        /// <summary>
        /// Here VisibleRegion changes at once and raises its change event. In Xamarin.Forms.Maps,
        /// MoveToRegion only records the request for the platform renderer, which updates
        /// VisibleRegion after the native map has moved.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan ?? throw new ArgumentNullException(nameof(mapSpan));
            OnPropertyChanged(nameof(VisibleRegion));
        }
    }

    public class Geocoder
    {
        /// <summary>The platform's address lookup, set up by the platform's maps init.</summary>
        public static Func<string, Task<IEnumerable<Position>>> GetPositionsForAddressAsyncFunc { get; set; }

        /// <summary>The platform's reverse lookup, set up by the platform's maps init.</summary>
        public static Func<Position, Task<IEnumerable<string>>> GetAddressesForPositionFuncAsync { get; set; }

        public Task<IEnumerable<Position>> GetPositionsForAddressAsync(string address)
        {
            if (GetPositionsForAddressAsyncFunc == null)
                throw new InvalidOperationException("You must call Xamarin.FormsMaps.Init() prior to using the Geocoder class");
            return GetPositionsForAddressAsyncFunc(address);
        }

        public Task<IEnumerable<string>> GetAddressesForPositionAsync(Position position)
        {
            if (GetAddressesForPositionFuncAsync == null)
                throw new InvalidOperationException("You must call Xamarin.FormsMaps.Init() prior to using the Geocoder class");
            return GetAddressesForPositionFuncAsync(position);
        }
    }
}
