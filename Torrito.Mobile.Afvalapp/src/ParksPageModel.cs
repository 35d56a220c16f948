/*
 * Runs the parks list. On appearing, it loads parks through Akavache's GetAndFetchLatest, which
 * can deliver the cached list and later a fetched one; each delivery replaces Items, ordered by
 * Order and then by Title. The remote fetch runs only when online, and only when a reload is
 * forced or the cached copy is older than a minute. ForceReload is cleared after a successful API
 * call. A one-shot trackOpened flag sends the ParksOpened analytics event on the first delivery
 * after appearing, and tapping a park pushes ParkDetailPageModel with that park.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Akavache;
using MvvmHelpers;
using Plugin.Connectivity;
using Plugin.DeviceInfo;
using Plugin.Settings.Abstractions;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Models;
using Torrito.Mobile.Afvalapp.Resx;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
    public class ParksPageModel : BasePageModel
    {
        /// <summary>
        /// Set while the detail push is awaited; ItemSelectedCommand's can-execute check returns
        /// false while it is set.
        /// </summary>
        private bool openingPage;
        private bool trackOpened;
        private ICommand itemSelectedCommand;
        private ObservableRangeCollection<Park> items;

        public ObservableRangeCollection<Park> Items
        {
            get => items;
            set
            {
                if (Equals(items, value)) return;
                items = value;
                RaisePropertyChanged();
            }
        }

        #region Commands
        public ICommand ItemSelectedCommand => itemSelectedCommand ?? (itemSelectedCommand = new Command<object>(async park => await OpenParkDetails(park), arg => !openingPage));
        #endregion Commands

        public ParksPageModel()
        {
            Items = new ObservableRangeCollection<Park>();
            // The page starts in the loading state with no data until the first delivery or an
            // error arrives.
            IsLoading = true;
            HasData = false;
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // Loads only when the list is empty or ForceReload is set; otherwise the current parks
            // stay as they are.
            if (!Items.Any() || ForceReload)
            {
                // Tracked once the first items have arrived, so their count is known.
                trackOpened = true;
                GetAndRefreshData(ForceReload);
            }
        }

        async Task OpenParkDetails(object park)
        {
            openingPage = true;

            // The park becomes ParkDetailPageModel's init data; the push is not modal and is
            // animated.
            await CoreMethods.PushPageModel<ParkDetailPageModel>(park, false, true);

            openingPage = false;
        }

        public void GetAndRefreshData(bool force = false)
        {
            IsLoading = true;

            // Cache key "parks". Offline it never fetches; otherwise it fetches when forced or
            // when the cached copy is older than one minute. For example, a copy 59 seconds old
            // without force shows only the cached list.
            var observable = BlobCache.LocalMachine.GetAndFetchLatest("parks", GetRemoteParksAsync, offset =>
            {
                if (!CrossConnectivity.Current.IsConnected)
                    return false;

                var elapsed = DateTimeOffset.Now - offset;
                return force || elapsed > new TimeSpan(0, 1, 0);
            });

            observable.Subscribe(parks =>
            {
                // Callbacks may arrive off the UI thread, so bound state is changed on the main
                // thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Sorted by Order, with ties broken by Title: (1,"B"), (1,"A"), (0,"C") become
                    // C, A, B.
                    Items.ReplaceRange(parks.OrderBy(x => x.Order).ThenBy(x => x.Title).ToList());

                    IsLoading = false;
                    HasData = Items.Count > 0;
                    if (trackOpened)
                    {
                        // Cleared on the first delivery, so a cached list followed by a fetched
                        // one logs ParksOpened once, with the first count.
                        trackOpened = false;
                        Analytics.TrackEvent(LogKeys.ParksOpened, new System.Collections.Generic.Dictionary<string, string> {{"AmountOfItems", Items.Count().ToString()}, {"RegionKey", Settings.RegionKey}});
                    }
                });
            },
            // A failed fetch leaves the shown and cached parks as they were.
            ex => Device.BeginInvokeOnMainThread(() =>
            {
                IsLoading = false;
                HasData = Items.Count > 0;
            }));
        }

        private async Task<List<Park>> GetRemoteParksAsync()
        {
            try
            {
                // When offline, an empty list is returned without calling the API.
                if (!CrossConnectivity.Current.IsConnected)
                    return new List<Park>();

                ShowNetworkActivityIndicator();

                var api = new RegionalApi();
                var response = await api.GetParks(App.Language);

                // Cleared only after the API has answered, so a failed call keeps the forced
                // reload for the next appearance.
                ForceReload = false;

                return response;
            }
            catch
            {
                // Rethrown, so an error keeps the shown and cached parks.
                throw;
            }
            finally
            {
                // Runs on every exit, including the offline return that never showed the
                // indicator.
                HideNetworkActivityIndicator();
            }
        }
    }
}
