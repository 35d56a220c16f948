/*
 * Runs the news list. On appearing, it loads news through Akavache's GetAndFetchLatest, which can
 * deliver the cached list and later a freshly fetched one; each delivery replaces Items, sorted
 * newest first. The remote fetch runs only when online, and only when a reload is forced or the
 * cached copy is older than a minute. ForceReload is cleared after a successful API call. A
 * one-shot trackOpened flag sends the NewsOpened analytics event on the first delivery after
 * appearing, and tapping an item pushes NewsDetailPageModel with that item.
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
    public class NewsPageModel : BasePageModel
    {
        /// <summary>
        /// Set while the detail page push is awaited; the command's can-execute check returns false
        /// while it is set.
        /// </summary>
        private bool openingPage;
        private bool trackOpened;

        private ObservableRangeCollection<News> items;
        public ObservableRangeCollection<News> Items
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
        private ICommand itemSelectedCommand;
        /// <summary>
        /// The command is created lazily on first read and then reused; the tapped item is passed
        /// on as the detail page's init data.
        /// </summary>
        public ICommand ItemSelectedCommand => itemSelectedCommand ?? (itemSelectedCommand = new Command<object>(async item => await OpenNewsDetails(item), arg => !openingPage));
        #endregion Commands

        public NewsPageModel()
        {
            Items = new ObservableRangeCollection<News>();
            // The page starts in the loading state with no data until the first delivery or an
            // error arrives.
            IsLoading = true;
            HasData = false;
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // Loads only when the list is empty or ForceReload is set; otherwise the current Items
            // stay as they are.
            if (!Items.Any() || ForceReload)
            {
                // Tracked once the first items have arrived, so their count is known.
                trackOpened = true;
                GetAndRefreshData(ForceReload);
            }
        }

        async Task OpenNewsDetails(object selectedItem)
        {
            openingPage = true;

            // Arguments are the item as data, not modal (false) and animated (true); openingPage
            // is reset only after the push completes.
            await CoreMethods.PushPageModel<NewsDetailPageModel>(selectedItem, false, true);

            openingPage = false;
        }

        public void GetAndRefreshData(bool force = false)
        {
            IsLoading = true;

            // The predicate receives the time the cached copy was stored. Offline it never
            // fetches; otherwise it fetches when forced or when the copy is older than one minute.
            // For example, a copy stored 30 seconds ago without force shows only the cache, while
            // one stored 90 seconds ago is also refetched.
            var observable = BlobCache.LocalMachine.GetAndFetchLatest("news", GetRemoteNewsAsync, offset =>
            {
                if (!CrossConnectivity.Current.IsConnected)
                    return false;

                var elapsed = DateTimeOffset.Now - offset;
                return force || elapsed > new TimeSpan(0, 1, 0);
            });

            observable.Subscribe(news =>
            {
                // Subscription callbacks may arrive off the UI thread, so the bound collection and
                // flags are changed on the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // ReplaceRange swaps the whole list in one change, ordered by StartDate with
                    // the newest first.
                    Items.ReplaceRange(news.OrderByDescending(x => x.StartDate).ToList());

                    IsLoading = false;
                    HasData = Items.Count > 0;
                    // Clearing the flag on the first delivery means a cached list followed by a
                    // fetched one logs NewsOpened once, with the first count.
                    if (trackOpened)
                    {
                        trackOpened = false;
                        Analytics.TrackEvent(LogKeys.NewsOpened, new System.Collections.Generic.Dictionary<string, string> {{"AmountOfItems", Items.Count().ToString()}, {"RegionKey", Settings.RegionKey}});
                    }
                });
            },
            // A failed fetch leaves the shown and cached news as they were.
            ex => Device.BeginInvokeOnMainThread(() =>
            {
                IsLoading = false;
                HasData = Items.Count > 0;
            }));
        }

        private async Task<List<News>> GetRemoteNewsAsync()
        {
            try
            {
                // When offline, an empty list is returned without calling the API.
                if (!CrossConnectivity.Current.IsConnected)
                    return new List<News>();

                ShowNetworkActivityIndicator();

                var api = new RegionalApi();
                var response = await api.GetNews(App.Language);

                // Cleared only after the API has answered, so a failed call keeps the forced
                // reload for the next appearance.
                ForceReload = false;

                return response;
            }
            catch
            {
                // Rethrown, so an API error keeps the cached items.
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
