/*
 * Displays a store on the map: on construction the page subscribes to store-update messages from
 * the page model, and each message replaces the map's pins with one pin for the sent store and
 * centers the map on it.
 */
using System;
using Torrito.Mobile.Afvalapp.Models;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Torrito.Mobile.Afvalapp
{
    public partial class StoreLocationPage : ContentPage
    {
        public StoreLocationPage()
        {
            InitializeComponent();
            MessagingCenter.Subscribe<StoreLocationPageModel>(this, MessageKeys.StoreLocationUpdated, (sender) =>
            {
                // The map is updated on the main thread because the message may arrive on another
                // thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    var store = sender.Store;
                    // Clearing first leaves exactly one pin after each update.
                    storeMap.Pins.Clear();
                    var storePin = new Pin
                    {
                        Label = store.Title,
                        Address = store.Address,
                        Position = new Position(store.Latitude, store.Longitude),
                        Type = PinType.Generic
                    };
                    storeMap.Pins.Add(storePin);
                    // The view is centered on the store with a half-kilometre radius.
                    storeMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(store.Latitude, store.Longitude), Distance.FromKilometers(.5)));
                });
            });
        }
    }
}
