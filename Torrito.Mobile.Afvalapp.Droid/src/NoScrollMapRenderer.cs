/*
 * Android renderer for NoScrollMap that requests the native GoogleMap asynchronously when a new
 * element is set. Once the map is ready it hides the zoom buttons and registers itself for the
 * map-loaded callback, whose handler does nothing.
 */
using Xamarin.Forms.Maps.Android;
using Torrito.Mobile.Afvalapp;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Torrito.Mobile.Afvalapp.Droid;
using Android.Content;
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Droid.Helpers;
using Android.Gms.Maps.Model;
using Android.Gms.Maps;
using Xamarin.Forms.Maps;
using Torrito.Mobile.Afvalapp.Services;

[assembly: ExportRenderer(typeof(NoScrollMap), typeof(NoScrollMapRenderer))]

namespace Torrito.Mobile.Afvalapp.Droid
{
    public class NoScrollMapRenderer :MapRenderer,IOnMapReadyCallback,Android.Gms.Maps.GoogleMap.IOnMapLoadedCallback
    {
        private NoScrollMap noScrollMap;
        GoogleMap googleMap;
        public NoScrollMapRenderer(Context context)
            : base(context)
        { }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Maps.Map> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                noScrollMap = e.NewElement as NoScrollMap;
                // Passing this renderer makes OnMapReady run once the GoogleMap is available.
                Control.GetMapAsync(this);
            }
        }

        protected override void OnMapReady(GoogleMap map)
        {
            if (map != null)
            {
                googleMap = map;

                map.UiSettings.ZoomControlsEnabled = false;
                // Registers this renderer, so OnMapLoaded is invoked after the map has rendered.
                map.SetOnMapLoadedCallback(this);
            }
        }

        public void OnMapLoaded()
        {
        }
    }
}
