/*
 * Code-behind that links the page's web view and map to messages from its page model. Web links
 * starting with "http" or "mailto" are handed to an ILauncher service and kept out of the web
 * view. Two MessagingCenter subscriptions share one static token: one switches between map and web
 * view, the other re-pins and recentres the map.
 */
using Torrito.Mobile.Afvalapp.Interfaces;
using Torrito.Mobile.Afvalapp.Models;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Torrito.Mobile.Afvalapp
{
    public partial class ParkDetailPage : ContentPage
    {
        /// <summary>
        /// Static so all instances share it; the constructor unsubscribes it first, dropping
        /// handlers an earlier instance registered, so only the newest page reacts.
        /// </summary>
        private static object _subToken = new object();

        public ParkDetailPage()
        {
            InitializeComponent();

            webView.Navigating += (s, e) =>
            {
                if (e.Url.StartsWith("http", System.StringComparison.Ordinal))
                {
                    try
                    {
                        DependencyService.Get<ILauncher>(DependencyFetchTarget.GlobalInstance).OpenAsync(new System.Uri(e.Url));
                    }
                    catch { }
                    // Set even when launching throws, so the web view never loads the link itself.
                    e.Cancel = true;
                }
                if (e.Url.StartsWith("mailto"))
                {
                    try
                    {
                        DependencyService.Get<ILauncher>(DependencyFetchTarget.GlobalInstance).OpenAsync(new System.Uri(e.Url));
                    }
                    catch { }
                    e.Cancel = true;
                }

            };
            MessagingCenter.Unsubscribe<ParkDetailPageModel, ParkTextType>(_subToken, MessageKeys.ParkDetailTabChanged);
            MessagingCenter.Unsubscribe<ParkDetailPageModel>(_subToken, MessageKeys.ParkLocationUpdated);
            MessagingCenter.Subscribe<ParkDetailPageModel, ParkTextType>(_subToken, MessageKeys.ParkDetailTabChanged, (sender, arg) =>
            {
                // Exactly one view is shown: the map only for ParkTextType.Map.
                parkMap.IsVisible = arg == ParkTextType.Map;
                webView.IsVisible = arg != ParkTextType.Map;
            });
            MessagingCenter.Subscribe<ParkDetailPageModel>(_subToken, MessageKeys.ParkLocationUpdated, (sender) =>
            {
                // Runs the map changes on the UI thread, whatever thread sends the message.
                Device.BeginInvokeOnMainThread(() =>
                {
                    var park = sender.Park;
                    // Clearing first leaves a single pin after repeated updates.
                    parkMap.Pins.Clear();
                    var parkPin = new Pin
                    {
                        Label = park.Title,
                        Address = park.Address,
                        Position = new Position(park.Latitude, park.Longitude),
                        Type = PinType.Generic
                    };
                    parkMap.Pins.Add(parkPin);
                    var mapSpan = MapSpan.FromCenterAndRadius(new Position(park.Latitude, park.Longitude), Distance.FromKilometers(0.5));
                    parkMap.MoveToRegion(mapSpan);
                    parkMap.IsShowingUser = sender.HasLocationPermission;
                });
            });
        }
    }
}
