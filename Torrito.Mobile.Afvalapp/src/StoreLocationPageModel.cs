/*
 * Receives a store on navigation, exposes it through the bindable Store property, logs an
 * analytics event and then announces through MessagingCenter that the location is ready. With no
 * data it shows an error alert and sends no message.
 */
using Microsoft.AppCenter.Analytics;
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Models;
using Torrito.Mobile.Afvalapp.Resx;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
    public class StoreLocationPageModel : BasePageModel
    {
        private Store _Store;

        public Store Store { get => _Store; set { if (Equals(_Store, value)) return; _Store = value; RaisePropertyChanged(); } }

        public override void Init(object initData)
        {
            base.Init(initData);

            if (initData == null)
            {
                MessagingUtils.SendErrorAlert(AppResources.CouldntLoadStore);
                return;
            }

            Store = initData as Store;
            
            Analytics.TrackEvent(LogKeys.StoreLocationOpened, new System.Collections.Generic.Dictionary<string, string>
            {
                { "Title", Store.Title },
                { "RegionKey", Settings.RegionKey }
            });
            
            // Sent after Store is set, so a receiver that reads Store sees the new value.
            MessagingCenter.Send<StoreLocationPageModel>(this, MessageKeys.StoreLocationUpdated);
        }
    }
}
