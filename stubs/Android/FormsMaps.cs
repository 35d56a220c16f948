// Stand-in for Xamarin.Forms.Maps.Android: FormsMaps.Init, which sets up the geocoder (asking the back end's geocoder at TORRITO_API_URL), and the map renderer that makes a marker per pin.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Map), typeof(Xamarin.Forms.Maps.Android.MapRenderer))]

namespace Xamarin
{
    public static class FormsMaps
    {
        static readonly HttpClient Http = new HttpClient();

        static string GeocoderUrl => (Environment.GetEnvironmentVariable("TORRITO_API_URL") ?? "https://app.wastecollection.example").TrimEnd('/') + "/geocoder/";

        public static void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle)
        {
            // Both lookups go to an HTTP service here instead of Android's Geocoder. A non-success
            // reply, or a body that is not a JSON array, throws from the awaited task.
            Geocoder.GetPositionsForAddressAsyncFunc = async address =>
            {
                var json = JArray.Parse(await Http.GetStringAsync(GeocoderUrl + "positions?address=" + Uri.EscapeDataString(address)));
                return json.Select(p => new Position((double)p["latitude"], (double)p["longitude"])).ToList();
            };
            Geocoder.GetAddressesForPositionFuncAsync = async position =>
            {
                var query = string.Format(CultureInfo.InvariantCulture, "addresses?latitude={0}&longitude={1}", position.Latitude, position.Longitude);
                var json = JArray.Parse(await Http.GetStringAsync(GeocoderUrl + query));
                return json.Select(a => (string)a).ToList();
            };
        }
    }
}

namespace Xamarin.Forms.Maps.Android
{
    public class MapRenderer : ViewRenderer<Map, MapView>, IOnMapReadyCallback
    {
        public MapRenderer(Context context) : base(context)
        {
        }

        /// <summary>The Google map, once it is ready.</summary>
        public GoogleMap NativeMap { get; private set; }

        protected override void OnElementChanged(ElementChangedEventArgs<Map> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null)
                e.OldElement.Pins.CollectionChanged -= OnPinsChanged;
            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    SetNativeControl(new MapView(Context));
                    Control.GetMapAsync(this);
                }
                e.NewElement.Pins.CollectionChanged += OnPinsChanged;
            }
        }

        void IOnMapReadyCallback.OnMapReady(GoogleMap map)
        {
            NativeMap = map;
            OnMapReady(map);
            AddMarkers();
        }

        protected virtual void OnMapReady(GoogleMap map)
        {
            if (map != null)
                map.UiSettings.ZoomControlsEnabled = Element.HasZoomEnabled;
        }

        protected virtual MarkerOptions CreateMarker(Pin pin)
        {
            return new MarkerOptions()
                .SetPosition(new LatLng(pin.Position.Latitude, pin.Position.Longitude))
                .SetTitle(pin.Label)
                .SetSnippet(pin.Address);
        }

        void OnPinsChanged(object sender, NotifyCollectionChangedEventArgs e) => AddMarkers();

        void AddMarkers()
        {
            if (NativeMap == null || Element == null)
                return;
            // Each pin change clears the map and adds every pin again, so markers added any other
            // way are lost as well. Xamarin.Forms adds or removes only the pins that changed.
            NativeMap.Clear();
            foreach (var pin in Element.Pins.ToList())
                NativeMap.AddMarker(CreateMarker(pin));
        }
    }
}
