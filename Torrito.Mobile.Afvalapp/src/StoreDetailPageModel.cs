/*
 * Shows one store passed in at navigation: Init copies its address, title and opening-times HTML
 * into bindable properties and logs an analytics event, and OpenMapCommand pushes the location
 * page with the same store. The openingPage flag is shared by the command's can-execute test and
 * OpenMap, so taps during a push are ignored. Init must run before OpenMap, because the pushed
 * data is the store field that Init sets.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Analytics;
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Models;
using Torrito.Mobile.Afvalapp.Resx;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
    public class StoreDetailPageModel : BasePageModel
    {
        private bool openingPage;
        /// <summary>
        /// Set by Init and passed unchanged to the location page; it stays null when Init received
        /// no data.
        /// </summary>
        private Store store;
        private HtmlWebViewSource _Content;
        private string _Title;
        private string _Address;

        public HtmlWebViewSource Content { get => _Content; set { if (Equals(_Content, value)) return; _Content = value; RaisePropertyChanged(); } }
        public string Title { get => _Title; set { if (string.Equals(_Title, value, StringComparison.Ordinal)) return; _Title = value; RaisePropertyChanged(); } }
        public string Address { get => _Address; set { if (string.Equals(_Address, value, StringComparison.Ordinal)) return; _Address = value; RaisePropertyChanged(); } }

        private ICommand openMapCommand;
        public ICommand OpenMapCommand
        {
            get
            {
                // The command is built once and cached, and its can-execute reads openingPage each
                // time it is queried.
                return openMapCommand ?? (openMapCommand = new Command(async item => await OpenMap(), arg => !openingPage));
            }
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            if (initData == null)
            {
                MessagingUtils.SendErrorAlert(AppResources.CouldntLoadStore);
                return;
            }

            store = initData as Store;
            
            Address = store.Address;
            Title = store.Title;
            // The opening-times HTML is wrapped with 15 pixels of padding on the left and right
            // and none on the top or bottom.
            Content = CreateHtmlSource(store.TimesOpenHtml, "padding: 0px 15px;");
            
            Analytics.TrackEvent(LogKeys.StoreDetailOpened, new System.Collections.Generic.Dictionary<string, string>
            {
                { "Title", store.Title },
                { "RegionKey", Settings.RegionKey }
            });
        }
        
        private async Task OpenMap()
        {
            // The flag is set before the push and cleared after it, even when the push throws, so the
            // command's can-execute reports false while the page is being pushed, and a second tap
            // returns here.
            if (openingPage) return;

            openingPage = true;
            try
            {
                await CoreMethods.PushPageModel<StoreLocationPageModel>(store, false, true);
            }
            finally
            {
                openingPage = false;
            }
        }
    }
}
