/*
 * Loads the tips for the tips screen and opens a detail page for the one selected. On appearance
 * it reloads only when the list is empty or ForceReload is set. GetAndRefreshData then reads the
 * "tips" key from the Akavache cache, refetches from the regional API when the entry is more than
 * a minute old or a reload is forced, and replaces Items on the main thread for each delivered
 * list. Each load that this starts sends one analytics event with the item count.
 */
using System;
using Microsoft.AppCenter.Analytics;
using MvvmHelpers;
using Plugin.Connectivity;
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Models;
using Torrito.Mobile.Afvalapp.Resx;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using Akavache;
using System.Windows.Input;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
    public class TipsPageModel : BasePageModel
    {
        private bool openingPage;
        /// <summary>
        /// Set only when a load is started, and cleared by the first delivered list.
        /// </summary>
        private bool trackOpened;
        private ObservableRangeCollection<Tip> items;
        public ObservableRangeCollection<Tip> Items { get => items; set { if (Equals(items, value)) return; items = value; RaisePropertyChanged(); } }
        private ICommand itemSelectedCommand;
        public ICommand ItemSelectedCommand
        {
            get
            {
                return itemSelectedCommand ?? (itemSelectedCommand = new Command(async item => await OpenTipDetails(item), arg => !openingPage));
            }
        }

        public TipsPageModel()
        {
            Items = new ObservableRangeCollection<Tip>();
            IsLoading = true;
            HasData = false;
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // On later appearances a filled list is kept as it is, unless ForceReload asks for a
            // fresh fetch.
            if (Items.Any() && !ForceReload)
                return;

            // Tracked once the first tips have arrived, so their count is known.
            trackOpened = true;
            GetAndRefreshData(ForceReload);
        }
        
        private async Task OpenTipDetails(object selectedItem)
        {
            openingPage = true;
            // The selected tip is passed unchanged as the detail page's init data.
            await CoreMethods.PushPageModel<TipDetailPageModel>(selectedItem, false, true);
            openingPage = false;
        }

        public void GetAndRefreshData(bool force = false)
        {
            IsLoading = true;

            BlobCache.LocalMachine.GetAndFetchLatest(
                "tips",
                GetRemoteTipsAsync,
                offset =>
                {
                    if (!CrossConnectivity.Current.IsConnected) return false;

                    TimeSpan elapsed = DateTimeOffset.Now - offset;

                    // The same freshness rule as the stores list: the fetch is forced, or the
                    // entry is more than one minute old.
                    return force || elapsed > new TimeSpan(0, 1, 0);
                })
                      .Subscribe(tips =>
                      {
                          Device.BeginInvokeOnMainThread(() =>
                          {
                              // ReplaceRange swaps the whole content, sorted by title, so the
                              // fetched list overwrites the cached one instead of being added to
                              // it.
                              Items.ReplaceRange(tips.OrderBy(x => x.Title).ToList());
                              IsLoading = false;
                              HasData = Items.Count > 0;
                              if (trackOpened)
                              {
                                  trackOpened = false;
                                  // Counted after the replace, so the number matches what is
                                  // shown.
                                  Analytics.TrackEvent(LogKeys.TipsOpened, new Dictionary<string, string>
                                  {
                                      { "AmountOfItems", Items.Count().ToString() },
                                      { "RegionKey", Settings.RegionKey }
                                  });
                              }
                          });
                      },
                      // A failed fetch leaves the shown and cached tips as they were.
                      ex => Device.BeginInvokeOnMainThread(() =>
                      {
                          IsLoading = false;
                          HasData = Items.Count > 0;
                      }));
        }

        private async Task<List<Tip>> GetRemoteTipsAsync()
        {
            try
            {
                if (!CrossConnectivity.Current.IsConnected)
                    return new List<Tip>();

                ShowNetworkActivityIndicator();

                var api = new RegionalApi();
                // Requested in the app language. ForceReload is cleared only after success, so
                // after a failure the next appearance tries again even when tips are shown.
                var tips = await api.GetTips(App.Language);
                ForceReload = false;
                return tips;
            }
            catch (Exception)
            {
                // Rethrown, so a failure keeps the cached and shown tips.
                throw;
            }
            finally
            {
                HideNetworkActivityIndicator();
            }
        }
    }
}
