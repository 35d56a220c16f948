/*
 * Holds the Park passed as navigation data for the location page, logs the opening to App Center,
 * and sends ParkLocationUpdated so a listener can place the park. A null payload shows an error
 * alert instead.
 */
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Models;
using Torrito.Mobile.Afvalapp.Resx;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
    public class ParkLocationPageModel : BasePageModel
    {
        private Park park;

        public Park Park
        {
            get => park;
            set
            {
                if (object.Equals(park, value)) return;
                park = value;
                RaisePropertyChanged();
            }
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            if (initData == null)
            {
                Helpers.MessagingUtils.SendErrorAlert(App.Instance.GetResource("CouldntLoadPark"));
                return;
            }

            Park = initData as Park;
            Analytics.TrackEvent(LogKeys.ParkLocationOpened, new System.Collections.Generic.Dictionary<string, string> {{"Title", Park.Title}, {"RegionKey", Settings.RegionKey}});
            // Sent after Park is set, so a handler reading Park sees the new value.
            MessagingCenter.Send(this, MessageKeys.ParkLocationUpdated);
        }
    }
}
