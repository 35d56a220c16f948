/*
 * Builds the grouped list for the stores screen: a group of stores followed by a fixed group with
 * the pickup and retrieval entries. Each appearance calls GetAndRefreshData, which reads the
 * "stores" key from the Akavache cache and fetches through GetRemoteStoresAsync when the freshness
 * test allows. RecycleItems is rebuilt on the main thread for each delivered list. Selecting a
 * store pushes the store detail page, and any other selection pushes the recycle item detail page.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Akavache;
using Microsoft.AppCenter.Analytics;
using Plugin.Connectivity;
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Models;
using Torrito.Mobile.Afvalapp.Resx;
using Refit;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
    public class StoresPageModel : BasePageModel
    {
        private bool openingPage;
        /// <summary>
        /// Set on each appearance and cleared by the first delivered list, so one analytics event
        /// is sent per appearance even when both the cached and the fetched list arrive.
        /// </summary>
        private bool trackOpened;
        private ObservableCollection<Grouping<string, RecycleItem>> _recycleItems;
        /// <summary>
        /// Passed to the pickup/retrieve group on each rebuild; these entries have IsStore false,
        /// so selecting one opens the recycle item detail page.
        /// </summary>
        private readonly ObservableCollection<RecycleItem> defaultRecycleItems = new ObservableCollection<RecycleItem>
        {
            new RecycleItem { Title = AppResources.RecyclePickup, Type = ApplicationTextType.RecycleIntake },
            new RecycleItem { Title = AppResources.RecycleRetrieve, Type = ApplicationTextType.RecycleRetrieval }
        };

        public ObservableCollection<Grouping<string, RecycleItem>> RecycleItems { get => _recycleItems; set { if (Equals(_recycleItems, value)) return; _recycleItems = value; RaisePropertyChanged(); } }
        private ICommand itemSelectedCommand;
        public ICommand ItemSelectedCommand
        {
            get
            {
                return itemSelectedCommand ?? (itemSelectedCommand = new Command(async item => await OpenRecycleDetails(item), arg => !openingPage));
            }
        }

        public StoresPageModel()
        {
            try
            {
                RecycleItems = new ObservableCollection<Grouping<string, RecycleItem>>();
                IsLoading = true;
                HasData = false;
            }
            catch (Exception)
            {
            }
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // The data is reloaded on every appearance, but the one-minute freshness check usually
            // lets the cached list answer without a fetch. The opening is tracked once the first
            // stores have arrived, so their count is known.
            trackOpened = true;
            GetAndRefreshData(ForceReload);
        }
        
        private async Task OpenRecycleDetails(object recycleItem)
        {
            try
            {
                openingPage = true;

                var item = recycleItem as RecycleItem;

                // A null or non-store selection takes the second branch, which passes the item,
                // possibly null, to the recycle item detail page.
                if (item != null && item.IsStore)
                    await CoreMethods.PushPageModel<StoreDetailPageModel>(item.Store, false, true);
                else
                    await CoreMethods.PushPageModel<RecycleItemDetailPageModel>(item, false, true);

                openingPage = false;
            }
            catch (Exception)
            {
                // A failed push must not block later selections.
                openingPage = false;
            }
        }

        public void GetAndRefreshData(bool force = false)
        {
            try
            {
                IsLoading = true;

                // GetAndFetchLatest can call the subscriber more than once: first with the cached
                // list, then with the fetched list once it arrives and is stored.
                BlobCache.LocalMachine.GetAndFetchLatest(
                    "stores",
                    GetRemoteStoresAsync,
                    offset =>
                   {
                       if (!CrossConnectivity.Current.IsConnected) return false;

                       TimeSpan elapsed = DateTimeOffset.Now - offset;

                       // force skips the age test; otherwise the entry must be older than one
                       // minute, so a list cached 45 seconds ago is kept and one cached 90 seconds
                       // ago is refetched.
                       return force || elapsed > new TimeSpan(0, 1, 0);
                   })
                      .Subscribe(stores =>
                      {
                          try
                          {
                              if (trackOpened)
                              {
                                  trackOpened = false;
                                  // The count comes from the first list delivered, which may be
                                  // the cached one.
                                  Analytics.TrackEvent(LogKeys.StoresOpened, new System.Collections.Generic.Dictionary<string, string>
                                  {
                                      { "AmountOfItems", stores.Count.ToString() },
                                      { "RegionKey", Settings.RegionKey }
                                  });
                              }
                              var defaultItemsGroup = new Grouping<string, RecycleItem>(AppResources.PickupRetrieve, defaultRecycleItems);
                              var storesGroup = new Grouping<string, RecycleItem>(AppResources.Stores);
                              if (stores.Any())
                              {
                                  // Sorted by Order, then by Title within equal orders: orders 2,
                                  // 1, 1 with titles B, C, A give A, C, B.
                                  foreach (var store in stores.OrderBy(x => x.Order).ThenBy(x => x.Title).ToList())
                                      storesGroup.Add(new RecycleItem { IsStore = true, Store = store, Title = store.Title });

                                  Device.BeginInvokeOnMainThread(() =>
                                  {
                                      IsLoading = false;
                                      // A new collection replaces the old one instead of being
                                      // edited, with stores first and the pickup/retrieve group
                                      // after, so HasData is always true here.
                                      RecycleItems = new ObservableCollection<Grouping<string, RecycleItem>>(
                                          new List<Grouping<string, RecycleItem>>
                                          {
                                              storesGroup,
                                              defaultItemsGroup
                                          });
                                      HasData = RecycleItems.Count > 0;
                                  });
                              }
                              else
                              {
                                  // With no stores, only the pickup/retrieve group is shown, and
                                  // HasData stays false even though that group has entries.
                                  Device.BeginInvokeOnMainThread(() =>
                                  {
                                      IsLoading = false;
                                      RecycleItems = new ObservableCollection<Grouping<string, RecycleItem>>(
                                          new List<Grouping<string, RecycleItem>>
                                          {
                                              defaultItemsGroup
                                          });
                                      HasData = false;
                                  });
                              }
                          }
                          catch (Exception)
                          {
                              // Any error while building the groups stops the spinner and marks
                              // the page as having no data, and the current RecycleItems stay as
                              // they are.
                              Device.BeginInvokeOnMainThread(() =>
                              {
                                  IsLoading = false;
                                  HasData = false;
                              });
                          }
                      },
                      // A failed fetch leaves the shown and cached stores as they were.
                      ex => Device.BeginInvokeOnMainThread(() => IsLoading = false));
            }
            catch (Exception)
            {
            }
        }

        private async Task<List<Store>> GetRemoteStoresAsync()
        {
            try
            {
                if (!CrossConnectivity.Current.IsConnected)
                    return new List<Store>();

                ShowNetworkActivityIndicator();

                // Stores are requested in the current app language. ForceReload is cleared only
                // after the call succeeds, so a failed fetch leaves a requested reload pending.
                var api = new RegionalApi();
                var items = await api.GetStores(App.Language);
                ForceReload = false;
                return items;
            }
            catch(Exception)
            {
                // Rethrown, so an error keeps the cached store list.
                throw;
            }
            finally
            {
                // Runs on every exit path, including the offline early return, where the indicator
                // was never shown.
                HideNetworkActivityIndicator();
            }
        }
    }
}
