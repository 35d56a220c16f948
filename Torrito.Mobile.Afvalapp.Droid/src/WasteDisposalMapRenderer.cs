/*
 * Android renderer for WasteDisposalMap that gives each WasteDisposalPin marker an icon chosen by
 * ResourceHelper.DeterminePinIcon, while other pins keep the default marker. Every marker also
 * carries the pin's label as title and its address as snippet. The renderer requests the native
 * GoogleMap whenever the element changes, so the base OnMapReady runs once the map is available.
 */
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Maps.Android;
using Xamarin.Forms.Platform.Android;
using Torrito.Mobile.Afvalapp.Droid.Helpers;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Torrito.Mobile.Afvalapp.WasteDisposalMap), typeof(Torrito.Mobile.Afvalapp.Droid.WasteDisposalMapRenderer))]
namespace Torrito.Mobile.Afvalapp.Droid
{
    public class WasteDisposalMapRenderer : MapRenderer, GoogleMap.IInfoWindowAdapter
    {
        public WasteDisposalMapRenderer(Context context) : base(context)
        {
        }

        protected override MarkerOptions CreateMarker(Pin pin)
        {
            var marker = new MarkerOptions();
            marker.SetPosition(new LatLng(pin.Position.Latitude, pin.Position.Longitude));
            marker.SetTitle(pin.Label);
            marker.SetSnippet(pin.Address);

            // display custom icon for trash can pins
            var disposalPin = pin as WasteDisposalPin;
            if (disposalPin != null)
            {
                marker.SetIcon(BitmapDescriptorFactory.FromResource(ResourceHelper.DeterminePinIcon(disposalPin)));
            }

            return marker;
        }

        /// <summary>
        /// As an info window adapter, returning null from both methods makes the GoogleMap use its
        /// default info window.
        /// </summary>
        public Android.Views.View GetInfoContents(Marker marker)
        {
            return null;
        }

        public Android.Views.View GetInfoWindow(Marker marker)
        {
            return null;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Map> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.GetMapAsync(this);
            }
        }
    }
}
