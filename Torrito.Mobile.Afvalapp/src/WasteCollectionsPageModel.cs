/*
 * Drives the overview page with two fixed entries, bins and container-park visits, and opens
 * either the detail page for the chosen entry or the settings page. Both commands share the
 * openingPage flag, which is true while a page push is awaited. Each time the page appears, the
 * stored waste card number is checked against the remote service unless it is "MP". The opening is
 * then logged with the region key.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using FreshMvvm;
using MvvmHelpers;
using Plugin.Connectivity;
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Models;
using Torrito.Mobile.Afvalapp.Resx;
using Xamarin.Essentials;
using Xamarin.Forms;
using Analytics = Microsoft.AppCenter.Analytics.Analytics;

namespace Torrito.Mobile.Afvalapp
{
    public class WasteCollectionsPageModel : BasePageModel
    {
        /// <summary>
        /// True while a page push is awaited; the can-execute checks of both commands read it.
        /// </summary>
        bool openingPage;
        
        ICommand _itemSelectedCommand;
        /// <summary>
        /// Created on first read and reused afterwards, so bindings always get the same command
        /// instance.
        /// </summary>
        public ICommand ItemSelectedCommand =>
            _itemSelectedCommand ?? (_itemSelectedCommand = new Command(async x =>
                        await OpenWasteCollectionDetails(x), x => !openingPage));
        
        ICommand _openSettingsCommand;
        public ICommand OpenSettingsCommand =>
            _openSettingsCommand ?? (_openSettingsCommand = new Xamarin.Forms.Command(async (arg) => await OpenSettings(), x => !openingPage ));

        bool _hasValidWasteCardNr;
        public bool HasValidWasteCardNr
        {
            get { return _hasValidWasteCardNr; }
            private set 
            {
                if (_hasValidWasteCardNr.Equals(value))
                    return;
                
                _hasValidWasteCardNr = value;
                RaisePropertyChanged(nameof(HasValidWasteCardNr));
            }
        }
		
		public List<WasteCollectionItem> Items
        {
            get => _items;
            set 
            {
                if (Equals(_items, value))
                    return;
                
                _items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        /// <summary>
        /// List order is display order. The second entry's ContainsParkVisits value of true is what
        /// makes the detail page show only park visits.
        /// </summary>
        List<WasteCollectionItem> _items = new List<WasteCollectionItem> {
                new WasteCollectionItem{ Icon = "bin", Title = AppResources.WasteCollections, ContainsParkVisits = false},
                new WasteCollectionItem{ Icon = "park", Title = App.Instance.GetResource("ParkVisits"), ContainsParkVisits = true}};

        private async Task OpenSettings()
        {
            openingPage = true;
            await CoreMethods.PushPageModel<SettingsPageModel>(animate: true);
            openingPage = false;
        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            
            // The value "MP" skips the remote check and marks the card invalid outright.
            if (Settings.WasteCardNr != "MP")
            {
                await CheckValidityAsync();
            }
            else
            {
                HasValidWasteCardNr = false;            
            }

            Analytics.TrackEvent(LogKeys.WasteCollectionOpened, new Dictionary<string, string> {{ "RegionKey", Settings.RegionKey }});
        }

        async Task OpenWasteCollectionDetails(object wasteCollectionItem)
        {
            openingPage = true;
            var item = wasteCollectionItem as WasteCollectionItem;
            // Passes true only for an item whose ContainsParkVisits is true; a null argument or
            // another type opens the bins view. This bool becomes the detail page's Init data.
            await CoreMethods.PushPageModel<WasteCollectionDetailPageModel>(item?.ContainsParkVisits == true);
            openingPage = false;
        }
        
        /// <summary>
        /// Marks the card valid unless the service answers with null. Being offline counts as
        /// valid, and so does any exception; for example, a HouseNr of "12a" makes Convert.ToInt32
        /// throw, the catch runs, and the result is true.
        /// </summary>
        public async Task CheckValidityAsync()
        {
            try 
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    ShowNetworkActivityIndicator();

                    var api = new NsiApi();
                    var user = new Civilian
                    {
                        Zipcode = Settings.Zipcode,
                        HouseNumber = Convert.ToInt32(Settings.HouseNr),
                        LoginName = Settings.WasteCardNr,
                        HouseNumberAddition = Settings.HouseNrAddition
                    };

                    var result = await api.VerifyCivilian(user);
                    if (result == null)
                    {
                        HasValidWasteCardNr = false;
                    }
                    else
                    {
                        HasValidWasteCardNr = true;
                    }
                }
                else
                {
                    HasValidWasteCardNr = true;
                }

            }
            catch (Exception)
            {
                HasValidWasteCardNr = true;
		    }
            finally
            {
                // Runs on every path, including the offline one where the indicator was never
                // shown.
                HideNetworkActivityIndicator();
            }
		}
    }
}
