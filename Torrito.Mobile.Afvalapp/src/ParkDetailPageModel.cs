/*
 * Drives the park detail page. Init takes the Park passed as navigation data, shows its title and
 * general text, logs the opening and starts a background location permission check. SetTextCommand
 * switches the shown HTML between the park's general, rules and tariff texts and announces the
 * chosen tab through MessagingCenter. The permission result is exposed as HasLocationPermission.
 * ParkLocationUpdated is sent from the permission callback or, when the check throws, after
 * falling back to the default location.
 */
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Models;
using Plugin.Permissions.Abstractions;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
    public class ParkDetailPageModel : BasePageModel
    {
        private ICommand setTextCommand;
        private ParkTextType parkTextType;
        private string title;
        private HtmlWebViewSource content;
        private Park park;
        private bool hasLocationPermission;


        /// <summary>
        /// Also raises a change for SetTextCommand, so bindings that read the command re-read it
        /// when the tab changes; the Park setter does the same.
        /// </summary>
        public ParkTextType ParkTextType
        {
            get => parkTextType;
            set
            {
                if (parkTextType == value) return;
                parkTextType = value;
                RaisePropertyChanged(nameof(SetTextCommand));
                RaisePropertyChanged();
            }
        }

        public string Title
        {
            get => title;
            set
            {
                if (string.Equals(title, value)) return;
                title = value;
                RaisePropertyChanged();
            }
        }

        public HtmlWebViewSource Content
        {
            get => content;
            set
            {
                if (object.Equals(content, value)) return;
                content = value;
                RaisePropertyChanged();
            }
        }

        public Park Park
        {
            get => park;
            set
            {
                if (object.Equals(park, value)) return;
                park = value;
                RaisePropertyChanged(nameof(SetTextCommand));
                RaisePropertyChanged();
            }
        }

        public bool HasLocationPermission
        {
            get => hasLocationPermission;
            set
            {
                if (hasLocationPermission == value) return;
                hasLocationPermission = value;
                RaisePropertyChanged();
            }
        }
        
        public ICommand SetTextCommand => setTextCommand ?? (setTextCommand = new Command<object>(SetText));

        public override void Init(object initData)
        {
            base.Init(initData);

            if (initData == null)
            {
                MessagingUtils.SendErrorAlert(App.Instance.GetResource("CouldntLoadPark"));
                return;
            }

            Park = initData as Park;

            // Content starts with the general text, before any tab has been chosen through
            // SetTextCommand.
            Content = CreateHtmlSource(Park.GeneralTextHtml, "padding: 15px;");
            Title = Park.Title;

            Analytics.TrackEvent(LogKeys.ParkDetailOpened, new System.Collections.Generic.Dictionary<string, string> {{"Title", Park.Title}, {"RegionKey", Settings.RegionKey}});

            // Started without being awaited, so Init returns before the permission prompt, and the
            // property changes and messages from the check come from the background task.
            Task.Run(async ()=> await CheckLocationPermission());
        }

        private void SetText(object type)
        {
            // Convert.ToInt32 accepts the bound parameter as a number or a numeric string. The
            // value is stored before the switch, so ParkTextType changes even when no case
            // matches.
            ParkTextType = (ParkTextType)Convert.ToInt32(type);
            // A value other than General, Rules or Tariff leaves Content unchanged, but the tab
            // message below is still sent.
            switch (ParkTextType)
            {
                case ParkTextType.General:
                    Content = CreateHtmlSource(Park.GeneralTextHtml, "padding: 15px;");
                    break;
                case ParkTextType.Rules:
                    Content = CreateHtmlSource(Park.RulesTextHtml, "padding: 15px;");
                    break;
                case ParkTextType.Tariff:
                    Content = CreateHtmlSource(Park.TariffTextHtml, "padding: 15px;");
                    break;
            }
            // Broadcasts the new tab value with this page model as the sender.
            MessagingCenter.Send(this, MessageKeys.ParkDetailTabChanged, ParkTextType);
        }

        private async Task CheckLocationPermission()
        {
            try
            {
                // Reset to false before asking, so the flag becomes true only from a Granted
                // status in the callback.
                HasLocationPermission = false;
                await PermissionsHelper.CheckAndGetPermission(Permission.Location, (status) =>
                {
                    HasLocationPermission = status == PermissionStatus.Granted;
                    MessagingCenter.Send(this, MessageKeys.ParkLocationUpdated);
                });
            }
            catch (Exception)
            {
                // On any exception the shared location falls back to its default, and listeners
                // are still told to refresh.
                LocationHelper.SetToDefaultLocation();
                MessagingCenter.Send(this, MessageKeys.ParkLocationUpdated);
            }
        }
    }
}
