/*
 * Lets the user switch alarms on or off per waste type, listing only the types the remote calendar
 * returns for the stored object code in the current year. Each time the view appears, GetData
 * queries NsiApi if a connection exists. It builds one entry per returned type, taking IsEnabled
 * from the matching alarm setting, and sorts the entries by title. Tapping an entry goes through
 * SelectedItem, which flips the entry, writes the new value to Settings and then clears the
 * selection. When the view disappears, the titles of the enabled entries are sent to analytics
 * with the region key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using FreshMvvm;
using Microsoft.AppCenter.Analytics;
using Plugin.Connectivity;
using Refit;
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Models;
using Torrito.Mobile.Afvalapp.Resx;

namespace Torrito.Mobile.Afvalapp
{
	public class PickWasteTypePageModel : BasePageModel
	{
		private AlarmWasteTypeSetting selectedItem;
		private List<AlarmWasteTypeSetting> _items;

		public List<AlarmWasteTypeSetting> Items
        {
			get => _items;
			set
			{
                if (Equals(_items, value))
                {
                    return;
                }

                _items = value;
                RaisePropertyChanged(nameof(Items));
			}
        }

		public AlarmWasteTypeSetting SelectedItem
        {
			get => selectedItem;
			set
			{
                if (Equals(selectedItem, value))
                {
                    return;
                }

                selectedItem = value;
                RaisePropertyChanged(nameof(SelectedItem));

                // Setting SelectedItem to null re-enters this setter once, and this check stops
                // that second call from toggling again. Clearing the selection also lets the same
                // entry be tapped again, since an unchanged value would return early above.
                if (selectedItem != null)
                {
                    ToggleState(value);

                    // Deselect the item, as it's actually not selected but a toggle
                    SelectedItem = null;
                }
			}
        }

        public PickWasteTypePageModel()
		{
            Items = new List<AlarmWasteTypeSetting>();
		}

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            // IsLoading is raised before the base call and the fetch; GetData's finally block
            // lowers it on success or failure.
            IsLoading = true;
            base.ViewIsAppearing(sender, e);

            await GetData();
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);
            // Reads whatever Items holds at that moment, so toggles made since the last load are
            // included; with nothing enabled the WasteTypes value is an empty string.
            Analytics.TrackEvent(LogKeys.WasteTypePicked, new Dictionary<string, string>() {
				{ "WasteTypes", string.Join(", ", Items.Where(x => x.IsEnabled).Select(x => x.Title)) },
				{ "RegionKey", Settings.RegionKey }
			});
        }

        /// <summary>
        /// Mutates the tapped entry itself and stores its new state in the matching Settings flag;
        /// a type not covered by the switch is flipped on screen but not stored.
        /// </summary>
        private void ToggleState(AlarmWasteTypeSetting setting)
        {
            List<AlarmWasteTypeSetting> currentItems = Items;
            // currentItems is the same list instance as _items. Assigning the newly sorted ToList
            // result below gives Items a new instance, so the setter's reference-equality check
            // passes and the bound view is notified.
            currentItems.Remove(setting);
            setting.IsEnabled = !setting.IsEnabled;

            switch (setting.Type)
            {
                case WasteCalendarType.BestBag:
                    Settings.AlarmReceiveBest = setting.IsEnabled;
                    break;
                case WasteCalendarType.Bio:
                    Settings.AlarmReceiveBio = setting.IsEnabled;
                    break;
                case WasteCalendarType.Christmas:
                    Settings.AlarmReceiveChristmas = setting.IsEnabled;
                    break;
                case WasteCalendarType.GeneralWaste:
                    Settings.AlarmReceiveGeneral = setting.IsEnabled;
                    break;
                case WasteCalendarType.Paper:
                    Settings.AlarmReceivePaper = setting.IsEnabled;
                    break;
                case WasteCalendarType.Plastic:
                    Settings.AlarmReceivePlastic = setting.IsEnabled;
                    break;
            }

            currentItems.Add(setting);
            // Re-sorting puts the toggled entry back in its title position, matching the order
            // GetData produces, rather than leaving it at the end.
            Items = currentItems.OrderBy(x => x.Title).ToList();
        }

        private async Task GetData()
        {
            try
            {
                // Without a connection, Items keeps its previous contents and HasData is computed
                // from those.
                if (CrossConnectivity.Current.IsConnected)
                {
                    NsiApi api = new NsiApi();
                    // Requests the waste types for the stored object code and the current calendar
                    // year.
                    List<WasteCalendarType> remoteItems =  await api.GetWasteCalendarTypes(Settings.ObjectCode, DateTime.Now.Year);
                    List<AlarmWasteTypeSetting> items = new List<AlarmWasteTypeSetting>();

                    // Each check maps one returned type to an entry whose initial state is the
                    // stored alarm flag. Types not returned get no entry, and the insertion order
                    // here is replaced by the title sort below.
                    if (remoteItems.Contains(WasteCalendarType.BestBag))
                    {
                        items.Add(new AlarmWasteTypeSetting()
                        {
                            IsEnabled = Settings.AlarmReceiveBest,
                            Title = AppResources.WasteTypeBest,
                            Type = WasteCalendarType.BestBag
                        });
                    }
                    if (remoteItems.Contains(WasteCalendarType.Bio))
                    {
                        items.Add(new AlarmWasteTypeSetting()
                        {
                            IsEnabled = Settings.AlarmReceiveBio,
                            Title = AppResources.WasteTypeBio,
                            Type = WasteCalendarType.Bio
                        });
                    }
                    if (remoteItems.Contains(WasteCalendarType.GeneralWaste))
                    {
                        items.Add(new AlarmWasteTypeSetting()
                        {
                            IsEnabled = Settings.AlarmReceiveGeneral,
                            Title = AppResources.WasteTypeGeneral,
                            Type = WasteCalendarType.GeneralWaste
                        });
                    }
                    if (remoteItems.Contains(WasteCalendarType.Christmas))
                    {
                        items.Add(new AlarmWasteTypeSetting()
                        {
                            IsEnabled = Settings.AlarmReceiveChristmas,
                            Title = AppResources.WasteTypeChristmas,
                            Type = WasteCalendarType.Christmas
                        });
                    }
                    if (remoteItems.Contains(WasteCalendarType.Paper))
                    {
                        items.Add(new AlarmWasteTypeSetting()
                        {
                            IsEnabled = Settings.AlarmReceivePaper,
                            Title = AppResources.WasteTypePaper,
                            Type = WasteCalendarType.Paper
                        });
                    }
                    if (remoteItems.Contains(WasteCalendarType.Plastic))
                    {
                        items.Add(new AlarmWasteTypeSetting()
                        {
                            IsEnabled = Settings.AlarmReceivePlastic,
                            Title = AppResources.WasteTypePlastic,
                            Type = WasteCalendarType.Plastic
                        });
                    }

                    Items = items.OrderBy(x => x.Title).ToList();
                }

                // Show error state if nothing was found
                HasData = Items.Count > 0;
            }
            catch (ApiException ex) when (ex.StatusCode == HttpStatusCode.NotFound)
            {
                // NotFound counts as no data available
                HasData = false;
            }
            catch
            {
                // Any other failure, other API errors too, shows an alert and leaves HasData
                // unchanged.
                MessagingUtils.SendErrorAlert(AppResources.CouldntLoadWasteCalendar);
            }
            finally
            {
                // Runs on every path out of the try, including the alert path, so the loading
                // state ends and the network indicator is hidden.
                IsLoading = false;
                HideNetworkActivityIndicator();
            }
        }
	}
}
