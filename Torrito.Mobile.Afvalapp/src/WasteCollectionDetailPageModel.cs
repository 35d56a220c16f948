/*
 * Loads the household's waste collection records for one of two views: container-park visits
 * (booking type "AP") or all other bookings, chosen by the bool passed to Init. When the page
 * appears with an empty list, GetAndRefreshData asks Akavache's LocalMachine cache under the key
 * "wasteCollections". The cache emits its stored copy, and it fetches the remote list through
 * NsiApi only when the predicate allows it. Each emitted list is filtered, sorted newest first and
 * swapped into Items on the main thread, where IsLoading and HasData are updated and the opening
 * is tracked once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Akavache;
using MvvmHelpers;
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Models;
using Xamarin.Forms;
using Analytics = Microsoft.AppCenter.Analytics.Analytics;

namespace Torrito.Mobile.Afvalapp
{
    public class WasteCollectionDetailPageModel : BasePageModel
    {
        /// <summary>
        /// Set by ViewIsAppearing before a load and cleared by the first result that arrives, so
        /// the analytics event is sent once per load started from an empty list.
        /// </summary>
        bool trackOpened;
        bool _onlyParks;
        public bool OnlyParks
        {
            get { return _onlyParks; }
            set 
            {
                if (_onlyParks.Equals(value))
                    return;
                
                _onlyParks = value;
                RaisePropertyChanged(nameof(OnlyParks));
            }
        }
                
        bool _showWeights;
        public bool ShowWeights
        {
            get { return _showWeights; }
            set 
            {
                if (_showWeights.Equals(value))
                    return;
                
                _showWeights = value;
                RaisePropertyChanged(nameof(ShowWeights));
            }
        }

        ObservableRangeCollection<WasteCollection> _items;
        public ObservableRangeCollection<WasteCollection> Items
        {
            get { return _items; }
            set 
            {
                if (Equals(_items, value))
                    return;
                
                _items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        public WasteCollectionDetailPageModel()
        {
            Items = new ObservableRangeCollection<WasteCollection>();
            IsLoading = true;
            HasData = false;
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            // The view choice comes in as init data; a null or non-bool value makes this cast
            // throw.
            OnlyParks = (bool)initData;
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // Loads only when the list is still empty, so returning to the page keeps what is
            // shown; the opening is tracked once the first items have arrived.
            if (!Items.Any())
            {
                trackOpened = true;
                GetAndRefreshData();
            }

            // Weights are read from settings on every appearance, so a changed setting applies on
            // return, but only in the bins view; in the parks view ShowWeights keeps its default
            // false.
            if (!OnlyParks) 
            {
                ShowWeights = Settings.ShowWeights;
            }
        }

        public void GetAndRefreshData(bool force = false)
        {
            IsLoading = true;
            
            // The predicate gets the time the entry was cached and decides whether to fetch
            // remotely: never offline, always while nothing is shown, otherwise only when forced
            // or the entry is older than 12 hours. For example, an entry cached at 08:00 and
            // checked at 19:00 is 11 hours old, so no fetch happens unless force is true.
            BlobCache.LocalMachine.GetAndFetchLatest("wasteCollections", async () => await GetRemoteWasteCollectionsAsync(),
                offset =>
                {
                    if (!CrossConnectivity.Current.IsConnected) return false;
                
                    if (Items.Count == 0) return true;
                    
                    var elapsed = DateTimeOffset.Now - offset;
                    return (force || elapsed > new TimeSpan(12, 0, 0));
                }).Subscribe(wasteCollections =>
            {
                // The cache callback can arrive off the UI thread, so the bound collection and
                // flags are changed on the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // ReplaceRange swaps the contents in one step. When both a cached copy and a
                    // fresh fetch arrive, this block runs twice, and trackOpened makes the second
                    // pass skip analytics.
                    if (OnlyParks)  
                        Items.ReplaceRange(wasteCollections.Where(x => x.BookingType == "AP").OrderByDescending(x => x.BookingDate).ToList());
                    else
                        Items.ReplaceRange(wasteCollections.Where(x => x.BookingType != "AP").OrderByDescending(x => x.BookingDate).ToList());
                    
                    IsLoading = false;
                    HasData = Items.Count > 0;
                    if (trackOpened)
                    {
                        trackOpened = false;
                        Analytics.TrackEvent(LogKeys.WasteCollectionDetailOpened, new Dictionary<string, string>
                        {
                            { "AmountOfItems", Items.Count().ToString() },
                            { "ShowParks", OnlyParks.ToString() },
                            { "ShowBins", (!OnlyParks).ToString() },
                            { "RegionKey", Settings.RegionKey }
                        });
                    }
                });
            }, ex => Device.BeginInvokeOnMainThread(() => { IsLoading = false; HasData = Items.Count > 0; }));
        }

        /// <summary>
        /// If the connection drops after the predicate ran, this returns an empty list instead of
        /// attempting the request.
        /// </summary>
        async Task<List<WasteCollection>> GetRemoteWasteCollectionsAsync()
        {
            try
            {
                if (!CrossConnectivity.Current.IsConnected)
                    return new List<WasteCollection>();

                ShowNetworkActivityIndicator();
                
                return await new NsiApi().GetWasteCollections();
            }
            catch (Exception)
            {
                // Errors are passed on, so the cached copy is kept and stays shown.
                throw;
            }
            finally
            {
                // Runs on success, on the offline return and on exceptions; on the offline path
                // the indicator is hidden without having been shown.
                HideNetworkActivityIndicator();
            }
        }
    }
}
