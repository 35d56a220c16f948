/*
 * Shows waste disposal points on a street map driven by messages from the page model. When a
 * position is acquired, the map centers on the stored coordinates. When the disposal list updates,
 * pins and a home pin are added and the map is placed in the grid. Both handlers run their work on
 * the main thread because they change the UI.
 */
using Xamarin.Forms;
using Torrito.Mobile.Afvalapp.Helpers;
using System;
using Torrito.Mobile.Afvalapp.Models;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Maps;

namespace Torrito.Mobile.Afvalapp
{
    public partial class WasteDisposalPage : ContentPage
    {
        WasteDisposalMap disposalMap = new WasteDisposalMap
        {
            MapType = MapType.Street
        };

        public WasteDisposalPage()
        {
            InitializeComponent();

            MessagingCenter.Subscribe<WasteDisposalPageModel>(this, MessageKeys.WasteDisposalsPositionAcquired, (sender) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.MoveToCurrentLocation(sender.HasLocationPermission);
                });
            });

            MessagingCenter.Subscribe<WasteDisposalPageModel>(this, MessageKeys.WasteDisposalsUpdated, (sender) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    MapHelper.AddWasteDisposalPins(disposalMap, sender.Items);
                    await MapHelper.AddHomePin(disposalMap);

                    // Clearing first leaves the map as the grid's only child, even after repeated
                    // updates.
                    mainGrid.Children.Clear();
                    mainGrid.Children.Add(disposalMap);
                });
            });
        }

        void MoveToCurrentLocation(bool hasLocationPermission)
        {
            // A zero latitude or longitude counts as no stored position, so the map keeps its
            // current region.
            if (Settings.CurrentLatitude != 0 && Settings.CurrentLongitude != 0)
            {
                disposalMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(Settings.CurrentLatitude, Settings.CurrentLongitude), Distance.FromKilometers(0.5)));
                disposalMap.IsShowingUser = hasLocationPermission;
            }
        }
    }
}
