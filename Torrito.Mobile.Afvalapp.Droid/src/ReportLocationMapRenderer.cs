/*
 * Android renderer for ReportLocationMap that builds markers with custom icons for
 * WasteDisposalPin pins and forwards taps to shared code. A map tap calls the element's OnTap with
 * the tapped coordinates. A marker tap looks up the matching waste disposal pin and broadcasts
 * ReportMapPinTapped. Tap handlers are hooked once the native GoogleMap is ready and unhooked
 * whenever the element changes.
 */
using System.Linq;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Maps.Android;
using Xamarin.Forms.Platform.Android;
using Torrito.Mobile.Afvalapp;
using Torrito.Mobile.Afvalapp.Droid;
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Interfaces;
using Torrito.Mobile.Afvalapp.Droid.Helpers;
using FormsToolkit;

[assembly: ExportRenderer(typeof(ReportLocationMap), typeof(ReportLocationMapRenderer))]
namespace Torrito.Mobile.Afvalapp.Droid
{
    public class ReportLocationMapRenderer : MapRenderer, GoogleMap.IInfoWindowAdapter, IOnMapReadyCallback
    {
        GoogleMap _map;

		public ReportLocationMapRenderer(Context context) : base(context)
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
            // Other pins keep the default marker icon.
            if (disposalPin != null)
            {
                marker.SetIcon(BitmapDescriptorFactory.FromResource(ResourceHelper.DeterminePinIcon(disposalPin)));
            }
            
            return marker;
		}

		public Android.Views.View GetInfoContents(Marker marker)
		{
	        return null;
	    }

        public Android.Views.View GetInfoWindow(Marker marker)
		{    
	        return null;
		}

		protected override void OnMapReady(GoogleMap map)
		{
            _map = map;
            if (_map != null)
            {
                // Removing before adding keeps a repeated OnMapReady from subscribing the handlers
                // twice.
                _map.MapClick -= OnMapTap;
                _map.MarkerClick -= OnMarkerTap;

                _map.MapClick += OnMapTap;
                _map.MarkerClick += OnMarkerTap;
            }
			
			base.OnMapReady(map);
		}
        protected override void OnElementChanged(ElementChangedEventArgs<Map> e)
		{
            // Handlers are detached from the previous map before the base switches elements, so
            // the old map no longer calls into this renderer.
            if (_map != null)
            {
                _map.MapClick -= OnMapTap;
                _map.MarkerClick -= OnMarkerTap;
            }
			base.OnElementChanged(e);

			if (Control != null)
			{
				Control.GetMapAsync(this);
			}
		}

        void OnMapTap(object sender, GoogleMap.MapClickEventArgs e)
        {
            ((ReportLocationMap)Element).OnTap(new Position(e.Point.Latitude, e.Point.Longitude));
		}

        void OnMarkerTap(object sender, GoogleMap.MarkerClickEventArgs e)
        {
            var map = (ReportLocationMap)Element;

            var position = new Position(e.Marker.Position.Latitude, e.Marker.Position.Longitude);
            // Pins are matched by exact position equality, so a marker whose coordinates differ
            // even slightly from every pin sends no message.
            var selectedPin = map.WasteDisposalPins.FirstOrDefault(pin => pin.Position == position);
            if (selectedPin != null)
            {
                MessagingService.Current.SendMessage(MessageKeys.ReportMapPinTapped, selectedPin);
            }

            // Leaving Handled false lets the GoogleMap apply its default marker-click behaviour
            // once this handler returns.
            e.Handled = false;
            MapHelper.RemoveCustomPins(map);
		}
    }
}
