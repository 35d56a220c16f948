/*
 * Backs a page that lists waste items: it loads them through Akavache's GetAndFetchLatest, keeps
 * the full list sorted by title, and shows a copy in an observable collection bound to the view.
 * When the view appears, a load starts if nothing is held yet or ForceReload is set. Each result,
 * whether from cache or network, replaces both lists on the main thread. Filter narrows the shown
 * items by title against the full list, and selecting an item pushes a detail page.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Akavache;
using MvvmHelpers;
using Plugin.Connectivity;
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Models;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Torrito.Mobile.Afvalapp
{
    public class WasteItemsPageModel : BasePageModel
    {
        private bool openingPage;
        private bool trackOpened;
        private string filter;
        /// <summary>
        /// Unfiltered, title-sorted list; both Filter and each fetch result rebuild Items from it.
        /// </summary>
        private List<WasteItem> allItems;

        public WasteItemsPageModel()
        {
            allItems = new List<WasteItem>();
            Items = new ObservableRangeCollection<WasteItem>();
            IsLoading = true;
            HasData = false;
        }

        private System.Windows.Input.ICommand itemSelectedCommand;
        public ICommand ItemSelectedCommand
        {
            get
            {
                // Created once and cached; its can-execute check returns false while openingPage
                // is set.
                return itemSelectedCommand ??
                       (itemSelectedCommand =
                        new Command(async (object item) => await OpenWasteItemDetails(item),
                                    (object arg) => !openingPage));
            }
        }


        private ObservableRangeCollection<WasteItem> items;

        /// <summary>
        /// Gets or sets a list of items.
        /// </summary>
        public ObservableRangeCollection<WasteItem> Items
        {
            get { return items; }
            set
            {
                if (Equals(items, value))
                    return;
                items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }


        /// <summary>
        /// Gets or sets the filter.
        /// </summary>
        public string Filter
        {
            get
            {
                return filter;
            }

            set
            {
                if (string.Equals(filter, value, StringComparison.Ordinal))
                    return;

                filter = value;
                RaisePropertyChanged("Filter");
                // Match is case-insensitive by lower-casing both sides, so filter "gl" keeps a
                // title like "Glass"; a null filter restores the whole list.
                if (value != null)
                    Items.ReplaceRange(allItems.Where(x => x.Title.ToLower().Contains(filter.ToLower()))
                                               .ToList());
                else
                    Items.ReplaceRange(allItems);
            }
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // Loads only when no items are held yet or a reload was requested; otherwise the
            // existing list stays.
            if (!allItems.Any() || ForceReload)
            {
                // The fetch below is asynchronous, so the opening is tracked once the first items
                // have arrived and their count is known.
                trackOpened = true;
                GetAndRefreshData(ForceReload);
            }
        }

        private async Task OpenWasteItemDetails(object selectedItem)
        {
            // Set before the push and cleared only after the awaited push completes.
            openingPage = true;
            await CoreMethods.PushPageModel<WasteItemDetailPageModel>(selectedItem, false);
            openingPage = false;
        }

        public void GetAndRefreshData(bool force = false)
        {
            IsLoading = true;

            // GetAndFetchLatest emits the cached value first if one exists, then fetches and emits
            // again when the predicate allows, so the subscriber can run twice. A fetch needs a
            // connection plus either force or a cache older than one minute: an entry cached 90
            // seconds ago is refetched, one cached 30 seconds ago is not. On error, loading stops
            // and HasData reflects the items already shown.
            BlobCache.LocalMachine.GetAndFetchLatest("wasteItems",
                    GetRemoteWasteItemsAsync,
                    offset =>
                    {
                        if (!CrossConnectivity.Current.IsConnected)
                            return false;

                        var elapsed = DateTimeOffset.Now - offset;
                        return force || elapsed > TimeSpan.FromMinutes(1);
                    })
                .Subscribe(wasteItems =>
                {
                    // Collection and bound properties are updated on the main thread, since the
                    // result may arrive on another thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        allItems = wasteItems.OrderBy(x => x.Title).ToList();
                        Items.ReplaceRange(allItems);

                        IsLoading = false;
                        HasData = Items.Count > 0;
                        if (trackOpened)
                        {
                            // Cleared first so the event is sent once per load even when cache and
                            // fetch both emit.
                            trackOpened = false;
                            Analytics.TrackEvent(LogKeys.WasteItemsOpened, new Dictionary<string, string> {
                                { "AmountOfItems", Items.Count().ToString() },
                                { "RegionKey", Settings.RegionKey }
                            });
                        }
                    });
                }, ex => Device.BeginInvokeOnMainThread(() => { IsLoading = false; HasData = Items.Count > 0; }));
        }

        private async Task<List<WasteItem>> GetRemoteWasteItemsAsync()
        {
            try
            {
                // Offline an empty list is returned; a failed call is passed on, so the cached
                // list is kept.
                if (!CrossConnectivity.Current.IsConnected)
                    return new List<WasteItem>();

                ShowNetworkActivityIndicator();

                var api = new RegionalApi();
                var wasteItems = await api.GetWasteItems(App.Language);
                // ForceReload is cleared only after a successful remote call, so a failed fetch
                // leaves it set for the next appearance.
                ForceReload = false;
                return wasteItems;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Runs on success, on failure and on the offline return alike.
                HideNetworkActivityIndicator();
            }
        }
    }
}
