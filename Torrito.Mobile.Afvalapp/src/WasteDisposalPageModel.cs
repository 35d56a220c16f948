/*
 * Shows waste drop-off containers for the map page. On first appearance, or after a
 * PersonalInformationChanged message resets pageInitialized, it resolves a position and announces
 * WasteDisposalsPositionAcquired through MessagingCenter. It uses the current location when
 * permission is granted and the home address otherwise, falling back to a default location if the
 * permission flow throws. When the list is empty, it then loads containers through Akavache under
 * the key "wasteDisposals", using the same 12-hour refresh rule as the collection details. Items
 * are replaced on the main thread, and WasteDisposalsUpdated is sent after each replace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Plugin.Connectivity;
using Akavache;
using MvvmHelpers;
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Models;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Analytics = Microsoft.AppCenter.Analytics.Analytics;

namespace Torrito.Mobile.Afvalapp
{
    public class WasteDisposalPageModel : BasePageModel
    {
        /// <summary>
        /// Checked both by OpenLegend's early return and by the legend command's can-execute.
        /// </summary>
        bool openingPage;
        bool trackOpened;

        ICommand _openLegendCommand;
        public ICommand OpenLegendCommand => _openLegendCommand ?? (_openLegendCommand = new Command(async (arg) => await OpenLegend(), x => !openingPage ));

        bool _hasLocationPermission;
        public bool HasLocationPermission
        {
            get { return _hasLocationPermission; }
            set 
            {
                if (_hasLocationPermission.Equals(value))
                    return;
                
                _hasLocationPermission = value;
                RaisePropertyChanged(nameof(HasLocationPermission));
            }
        }

        ObservableRangeCollection<WasteDisposal> _items;
        public ObservableRangeCollection<WasteDisposal> Items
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

        public WasteDisposalPageModel()
        {
            Items = new ObservableRangeCollection<WasteDisposal>();
            
            IsLoading = true;
            HasData = false;

            // Clearing the flag makes the next appearance resolve the position again; the
            // container list is reloaded at that point only if it is empty.
            FormsToolkit.MessagingService.Current.Subscribe(MessageKeys.PersonalInformationChanged, (sender) => 
            {
                pageInitialized = false;
            });
        }

        bool pageInitialized;

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            if (!pageInitialized) 
            {
                await GetCurrentLocation();
                
                if (!Items.Any())
                {
                    // Tracked once the first containers have arrived, so their count is known.
                    trackOpened = true;
                    GetAndRefreshData();
                }
            }
        }

        private async Task OpenLegend()
        {
            // Guards against a second tap even when the command's can-execute has not been
            // re-queried.
            if (openingPage) return;
            openingPage = true;
            await CoreMethods.PushPageModel<WasteDisposalLegendPageModel>(true);
            openingPage = false;
        }

        async Task GetCurrentLocation()
        {
            try
            {
                // Both flags are set before the permission flow starts. The permission flag stays
                // false until access is granted, and pageInitialized is already true, so an
                // appearance during the awaited flow does not start it again.
                HasLocationPermission = false;
                pageInitialized = true;

                await PermissionsHelper.CheckAndGetPermission(Permission.Location, async (PermissionStatus permissionStatus) => 
                {
                    if (permissionStatus == PermissionStatus.Granted) 
                    {
                        HasLocationPermission = true;
                        // If reading the current position throws, the home address is used
                        // instead; the finally sends the position message for either outcome.
                        try 
                        {
                            await LocationHelper.SetToCurrentPosition();                            
                        } 
                        catch(Exception) 
                        {
                            await LocationHelper.SetToHomeAddress();
                        }
                        finally 
                        {
                            MessagingCenter.Send(this, MessageKeys.WasteDisposalsPositionAcquired);
                        }
                    }
                    else 
                    {
                        await LocationHelper.SetToHomeAddress();
                        MessagingCenter.Send(this, MessageKeys.WasteDisposalsPositionAcquired);
                    }
                });
            } 
            catch(Exception)
            {
                // Reached when the permission check or a home-address lookup throws; this fallback
                // sends no position message itself.
                LocationHelper.SetToDefaultLocation();
            }
        }

        public void GetAndRefreshData(bool force = false)
        {
            IsLoading = true;
            
            // Same predicate rule as the collection details: for example, an entry cached 13 hours
            // ago is refetched when online, while one cached 2 hours ago is kept unless force is
            // true.
            BlobCache.LocalMachine.GetAndFetchLatest("wasteDisposals", async () => await GetRemoteWasteDisposalsAsync(),
                offset =>
                {
                    if (!CrossConnectivity.Current.IsConnected) return false;
                
                    if (Items.Count == 0) return true;
                    
                    var elapsed = DateTimeOffset.Now - offset;
                    return (force || elapsed > new TimeSpan(12, 0, 0));
                }).Subscribe(wasteDisposals =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Replaced as emitted, with no filtering or sorting, so the order is whatever
                    // the cache or service returns.
                    Items.ReplaceRange(wasteDisposals);

                    // Sent after every replace, so listeners can receive it twice per load: once
                    // for the cached copy and once for the fresh fetch.
                    MessagingCenter.Send(this, MessageKeys.WasteDisposalsUpdated);
                    
                    IsLoading = false;
                    HasData = Items.Count > 0;
                    if (trackOpened)
                    {
                        trackOpened = false;
                        Analytics.TrackEvent(LogKeys.WasteDisposalOpened, new Dictionary<string, string>
                        {
                            { "AmountOfItems", Items.Count().ToString() },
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
        async Task<List<WasteDisposal>> GetRemoteWasteDisposalsAsync()
        {
            try
            {
                if (!CrossConnectivity.Current.IsConnected)
                    return new List<WasteDisposal>();

                ShowNetworkActivityIndicator();

                return await new NsiApi().GetWasteDisposals();
            }
            catch (Exception)
            {
                // Errors are passed on, so the last good list stays cached and shown.
                throw;
            }
            finally
            {
                // Runs on every path, including the offline return where the indicator was never
                // shown.
                HideNetworkActivityIndicator();
            }
        }
    }
}
