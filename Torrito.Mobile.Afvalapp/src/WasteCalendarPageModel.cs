/*
 * Keeps a waste pickup calendar for display. Each appearance requests the "wasteCalendar" key from
 * the Akavache cache, refetches from NsiApi when the shown list is empty or the cache entry is
 * more than twelve hours old, and replaces Items on the main thread, sorted by pickup date. A
 * WasteCalendarItemFound message is sent on appearance and again after every delivered list, so
 * listeners can react to the current items. SelectedDate starts at the current day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Akavache;
using Microsoft.AppCenter.Analytics;
using MvvmHelpers;
using Plugin.Connectivity;
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Models;
using Torrito.Mobile.Afvalapp.Resx;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
    public class WasteCalendarPageModel : BasePageModel
    {
        private bool trackOpened;
        private DateTime _selectedDate;
        public DateTime SelectedDate {
            get => _selectedDate;
            set {
                if (DateTime.Equals(_selectedDate, value))
                    return;

                _selectedDate = value;
                RaisePropertyChanged();
            }
        }

        private ObservableRangeCollection<WasteCalendar> _items;
        public ObservableRangeCollection<WasteCalendar> Items { get => _items; set { if (Equals(_items, value)) return; _items = value; RaisePropertyChanged(); } }

        public WasteCalendarPageModel()
        {
            Items = new ObservableRangeCollection<WasteCalendar>();
            IsLoading = true;
            HasData = false;
            // Built from year, month and day only, so it holds midnight of today with no time
            // part.
            SelectedDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // Tracked once the first pickups have arrived, so their count is known.
            trackOpened = true;
            // Called without force, so only the empty-list and age tests in the predicate decide
            // whether to fetch.
            GetAndRefreshData();
            // Sent before any data arrives, so listeners first see the items already held.
            MessagingCenter.Send<WasteCalendarPageModel>(this, MessageKeys.WasteCalendarItemFound);
        }

        public void GetAndRefreshData(bool force = false)
        {
            IsLoading = true;

            BlobCache.LocalMachine.GetAndFetchLatest(
                "wasteCalendar",
                GetRemoteWasteCalendarsAsync,
                offset =>
                {
                    if (!CrossConnectivity.Current.IsConnected)
                        return false;

                    // An empty list on screen forces a fetch even when the cached entry is fresh.
                    if(Items.Count == 0)
                        return true;

                    TimeSpan elapsed = DateTimeOffset.Now - offset;

                    // An entry cached 11 hours ago is kept, and one cached 13 hours ago is
                    // refetched.
                    return force || elapsed > new TimeSpan(12, 0, 0);
                })
                      .Subscribe(wasteCalendars =>
                      {
                          Device.BeginInvokeOnMainThread(() =>
                          {
                              // The list is replaced, not added to, so the cached list delivered
                              // first is overwritten by the fetched one.
                              Items.ReplaceRange(wasteCalendars.OrderBy(x => x.PickupDate));
                              IsLoading = false;
                              HasData = Items.Count > 0;
                              if (trackOpened)
                              {
                                  trackOpened = false;
                                  Analytics.TrackEvent(LogKeys.WasteCalendarOpened, new Dictionary<string, string>
                                  {
                                      { "AmountOfItems", Items.Count().ToString() },
                                      { "RegionKey", Settings.RegionKey }
                                  });
                              }
                              MessagingCenter.Send<WasteCalendarPageModel>(this, MessageKeys.WasteCalendarItemFound);
                          });
                      }, ex => Device.BeginInvokeOnMainThread(() => { IsLoading = false; HasData = Items.Count > 0; }));
        }

        private async Task<List<WasteCalendar>> GetRemoteWasteCalendarsAsync()
        {
            try
            {
                if (!CrossConnectivity.Current.IsConnected)
                    return new List<WasteCalendar>();

                ShowNetworkActivityIndicator();

                // Unlike the other lists, this call takes no language and does not clear
                // ForceReload.
                var api = new NsiApi();
                return await api.GetWasteCalendars();
            }
            catch (Exception)
            {
                // Errors are passed on, so the cached calendar is kept and stays shown.
                throw;
            }
            finally
            {
                HideNetworkActivityIndicator();
            }
        }
    }
}
