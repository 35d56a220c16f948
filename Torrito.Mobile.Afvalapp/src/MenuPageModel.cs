/*
 * Builds the side menu's state: an upper-cased two-line address taken from Settings, and a list of
 * menu entries chosen from the region object stored in the local Akavache cache. The constructor
 * sets up the navigation command and subscribes to messages. The address is rebuilt on each
 * PersonalInformationChanged message, and the entries are rebuilt on each RegionInformationChanged
 * message. Init builds the entries once on first load. Running NavigateCommand logs the selected
 * entry to App Center and broadcasts its Value as a NavigationTriggered message.
 */
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Akavache;
using FormsToolkit;
using Microsoft.AppCenter.Analytics;
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Models;
using Torrito.Mobile.Afvalapp.Resx;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
    public class MenuPageModel : BasePageModel
    {
        private ICommand navigateCommand;
        public ICommand NavigateCommand
        {
            get => navigateCommand;
            set
            {
                if (Equals(navigateCommand, value)) return;
                navigateCommand = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Like the other setters, this one compares by reference and returns early, so a change is
        /// raised only when a different list object is assigned, not when a list is edited in
        /// place.
        /// </summary>
        private List<MenuItem> menuItems;
        public List<MenuItem> MenuItems
        {
            get => menuItems;
            set
            {
                if (Equals(menuItems, value)) return;
                menuItems = value;
                RaisePropertyChanged();
            }
        }

        private MenuItem selectedItem;
        public MenuItem SelectedItem
        {
            get => selectedItem;
            set
            {
                if (Equals(selectedItem, value)) return;
                selectedItem = value;
                RaisePropertyChanged();
            }
        }

        private string streetHouseNumber;
        public string StreetHouseNumber
        {
            get => streetHouseNumber;
            set
            {
                if (string.Equals(streetHouseNumber, value)) return;
                streetHouseNumber = value;
                RaisePropertyChanged();
            }
        }

        private string zipcodeCity;
        public string ZipcodeCity
        {
            get => zipcodeCity;
            set
            {
                if (string.Equals(zipcodeCity, value)) return;
                zipcodeCity = value;
                RaisePropertyChanged();
            }
        }

        public MenuPageModel()
        {
            // The command reads SelectedItem only when it runs, so the view must set SelectedItem
            // before invoking it.
            NavigateCommand = new Command(NavigateToPageModel);
            // The address is filled synchronously here, while the menu list waits for Init because
            // it needs an awaited cache read.
            SetPersonalInfo();

            MessagingService.Current.Subscribe(MessageKeys.PersonalInformationChanged, (service) =>
            {
                SetPersonalInfo();
            });

            // The async lambda is not awaited by the messaging service, so one SetRegionInfo run
            // may still be in flight when the next message starts another; whichever finishes last
            // sets MenuItems.
            MessagingService.Current.Subscribe(MessageKeys.RegionInformationChanged, async (service) =>
            {
                await SetRegionInfo();
            });
        }

        private void SetPersonalInfo()
        {
            // Empty parts still keep their separating spaces: Street "Main", HouseNr "5" and an
            // empty addition give "MAIN 5 ".
            StreetHouseNumber = $"{Settings.Street} {Settings.HouseNr} {Settings.HouseNrAddition}".ToUpper();
            ZipcodeCity = $"{Settings.Zipcode} {Settings.City}".ToUpper();
        }

        public override async void Init(object initData)
        {
            base.Init(initData);
            await SetRegionInfo();
        }

        private async Task SetRegionInfo()
        {
            // Any exception from the cache read or from building the list is swallowed, which
            // leaves the previous MenuItems in place.
            try
            {
                var region = await BlobCache.LocalMachine.GetObject<Models.Region>("region");
                // A null region returns before any list is built, so MenuItems keeps its earlier
                // value.
                if (region == null) return;

                // Home and News always come first and About this app always comes last; the flags
                // in between are checked in a fixed order, and that order is the menu order.
                var items = new List<MenuItem>
                {
                    new MenuItem { Label = AppResources.MenuHome, Value = "Dashboard" },
                    new MenuItem { Label = AppResources.MenuNews, Value = "News"}
                };

                // UsesCalendar is checked twice so that Reports sits between Waste calendar and
                // Notifications. For example, UsesCalendar and AllowReports true with all other
                // flags false gives Dashboard, News, WasteCalendar, ReportOverview, Notifications,
                // AboutThisApp.
                if (region.UsesCalendar)
                {
                    items.Add(new MenuItem { Label = AppResources.MenuWasteCalendar, Value = "WasteCalendar" });
                }

                // Reports depends on the app-wide Settings.AllowReports, not on a region flag.
                if (Settings.AllowReports)
                {
                    items.Add(new MenuItem { Label = AppResources.Reports, Value = "ReportOverview" });
                }

                if (region.UsesCalendar)
                {
                    items.Add(new MenuItem { Label = AppResources.MenuNotifications, Value = "Notifications" });
                }

                if (region.UsesCard)
                {
                    items.Add(new MenuItem { Label = AppResources.MenuWasteCard, Value = "WasteCard" });
                }

                if (region.UsesWasteIntakeOverview)
                {
                    items.Add(new MenuItem { Label = AppResources.MenuWasteCollections, Value = "WasteCollection" });
                }

                if (region.UsesWasteItemWizard)
                {
                    items.Add(new MenuItem { Label = AppResources.MenuWasteItems, Value = "WasteItem" });
                }

                if (region.UsesTips)
                {
                    items.Add(new MenuItem { Label = AppResources.MenuTips, Value = "Tips" });
                }

                if (region.UsesStreetIntakePoints)
                {
                    // This label and the Parks label are looked up by key through
                    // App.Instance.GetResource, not through a generated AppResources property.
                    items.Add(new MenuItem { Label = App.Instance.GetResource("MenuWasteDisposals"), Value = "WasteDisposal" });
                }

                if (region.UsesParks)
                {
                    items.Add(new MenuItem { Label = App.Instance.GetResource("MenuParks"), Value = "Parks" });
                }

                if (region.UsesStores)
                {
                    items.Add(new MenuItem { Label = AppResources.MenuStores, Value = "Stores" });
                }

                if (region.UsesAbout)
                {
                    items.Add(new MenuItem { Label = AppResources.MenuAbout, Value = "About" });
                }

                if (region.UsesContact)
                {
                    items.Add(new MenuItem { Label = AppResources.MenuContact, Value = "Contact" });
                }

                items.Add(new MenuItem { Label = AppResources.MenuAboutThisApp, Value = "AboutThisApp" });

                MenuItems = items;
            }
            catch { }
        }

        private void NavigateToPageModel()
        {
            // Both the analytics event and the broadcast use SelectedItem.Value, so SelectedItem
            // must be non-null when the command runs.
            Analytics.TrackEvent(LogKeys.MenuNavigated, new Dictionary<string, string> {{"PageNavigatedTo", SelectedItem.Value}, {"RegionKey", Settings.RegionKey}});
            MessagingService.Current.SendMessage(MessageKeys.NavigationTriggered, SelectedItem.Value);
        }
    }
}
