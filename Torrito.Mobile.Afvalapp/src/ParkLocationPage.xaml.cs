/*
 * Shows one park on a map: each time a ParkLocationPageModel sends the park-location-updated
 * message, the page replaces the map's pins with a single pin at that park and zooms to it.
 */
using System;
using Torrito.Mobile.Afvalapp.Models;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Torrito.Mobile.Afvalapp
{
	public partial class ParkLocationPage : ContentPage
	{
		
		public ParkLocationPage()
		{
			InitializeComponent();

			MessagingCenter.Subscribe<ParkLocationPageModel>(this, MessageKeys.ParkLocationUpdated, (sender) =>
			{
				
				// Map changes run on the main thread, whatever thread sent the message.
				Device.BeginInvokeOnMainThread(() =>
				{
					Park park = sender.Park;
					
					parkMap.Pins.Clear();
					
					Pin parkPin = new Pin
					{
						Label = park.Title,
                            Address = park.Address,
                            Position = new Position(park.Latitude, park.Longitude),
                            Type = PinType.Place
					};
					parkMap.Pins.Add(parkPin);

					// A 0.5 km radius around the pin frames the park's immediate surroundings.
					parkMap.MoveToRegion(MapSpan.FromCenterAndRadius(
						    new Position(park.Latitude, park.Longitude), Distance.FromKilometers(0.5)));
					
				});
				
			});
		}
	}
}
