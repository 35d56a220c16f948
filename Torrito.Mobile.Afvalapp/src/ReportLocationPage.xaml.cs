/*
 * Code-behind for a page that shows a street map for choosing a report location. The constructor
 * subscribes to two messages from the page model. A position-acquired message centers the map on
 * the stored coordinates. A disposals-updated message adds pins and puts the map into the grid.
 * Map taps drop a custom pin and pass the position to the page model, and the back button cancels
 * through the page model.
 */
using System;
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Models;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Maps;
using Page = Xamarin.Forms.Page;

namespace Torrito.Mobile.Afvalapp
{
    public partial class ReportLocationPage
    {
        private readonly ReportLocationMap _reportLocationMap = new ReportLocationMap
        {
            MapType = MapType.Street
        };

        /// <summary>
        /// Shared by every instance, so unsubscribing first makes a new page replace the earlier
        /// handler instead of adding a second one.
        /// </summary>
        private static object _subToken = new object();

        public ReportLocationPage ()
        {
            InitializeComponent ();
            
            MessagingCenter.Unsubscribe<ReportLocationPageModel>(_subToken, MessageKeys.ReportPositionAcquired);
            MessagingCenter.Subscribe<ReportLocationPageModel>(_subToken, MessageKeys.ReportPositionAcquired, sender =>
            {
				Device.BeginInvokeOnMainThread(() =>
				{
                    MoveToSelectedPosition(sender.HasLocationPermission);
				});
            });
            
            MessagingCenter.Unsubscribe<ReportLocationPageModel>(_subToken, MessageKeys.WasteDisposalsUpdated);
            MessagingCenter.Subscribe<ReportLocationPageModel>(_subToken, MessageKeys.WasteDisposalsUpdated, sender =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    MapHelper.AddWasteDisposalPins(_reportLocationMap, sender.Items);
                    await MapHelper.AddHomePin(_reportLocationMap);

                    // The map goes into column 0, row 1 only on the first update; later updates
                    // just refresh its pins.
                    if (mainGrid.Children.IndexOf(_reportLocationMap) == -1)
                    {
                        mainGrid.Children.Add(_reportLocationMap, 0, 1);
                    }
                });
            });
            
            _reportLocationMap.MapTapped += ReportLocationMap_MapTapped;
        }

        void MoveToSelectedPosition(bool hasLocationPermission)
	    {
		    // A zero latitude or longitude counts as no stored position, and the map stays where
		    // it is; otherwise it centers with a 0.5 km radius.
		    if (Torrito.Mobile.Afvalapp.Helpers.Settings.CurrentLatitude != 0 && Torrito.Mobile.Afvalapp.Helpers.Settings.CurrentLongitude != 0)
		    {
			    _reportLocationMap.MoveToRegion(MapSpan.FromCenterAndRadius(
				    new Position(Torrito.Mobile.Afvalapp.Helpers.Settings.CurrentLatitude,
					    Torrito.Mobile.Afvalapp.Helpers.Settings.CurrentLongitude), Distance.FromKilometers(.5)));
			    _reportLocationMap.IsShowingUser = hasLocationPermission;
		    }
	    }
        
        private async void ReportLocationMap_MapTapped(object sender, MapTapEventArgs e)
        {
            MapHelper.AddCustomPin(_reportLocationMap, new Pin
            {
                Address = "Custom location",
                Position = e.Position,
                Label = "Custom Location",
                Type = PinType.SavedPin
            }, true);

            // Without this page model the pin is still placed, but no address lookup runs.
            if (!(BindingContext is ReportLocationPageModel pageModel))
            {
                return;
            }

            await pageModel.SetAddressFields(e.Position);
            pageModel.CustomTappedLocation = e.Position;
        }

        protected override bool OnBackButtonPressed()
        {
            if (!(BindingContext is ReportLocationPageModel pageModel))
            {
                return base.OnBackButtonPressed();
            }
            
            pageModel.CancelLocation();

            // Returning true stops the default back navigation.
            return true;
        }
    }
}
