/*
 * Shows the waste card code and address held in Settings and checks them through NsiApi.
 * ViewIsAppearing first fills the properties from Settings, then awaits CheckValidityAsync, which
 * can overwrite both flags with the server's answer, and logs the opening afterwards.
 * OpenSettingsCommand pushes the settings page, and openingPage guards it against repeated taps.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using Torrito.Mobile.Afvalapp.Helpers;
using System.Windows.Input;
using Xamarin.Forms;
using Torrito.Mobile.Afvalapp.Models;

namespace Torrito.Mobile.Afvalapp
{
    public class WasteCardPageModel : BasePageModel
    {
        private ICommand openSettingsCommand;
        private bool openingPage;
        private bool _hasWasteCardNr;
        private string _code;
        private string _street;
        private string _zipcodeCity;
        private bool _hasValidWasteCardNr;

        public bool HasWasteCardNr { get => _hasWasteCardNr; set { if (_hasWasteCardNr == value) return; _hasWasteCardNr = value; RaisePropertyChanged(); } }
        public string Code { get => _code; set { if (string.Equals(_code, value, StringComparison.Ordinal)) return; _code = value; RaisePropertyChanged(); } }
        public string Street { get => _street; set { if (string.Equals(_street, value, StringComparison.Ordinal)) return; _street = value; RaisePropertyChanged(); } }
        public string ZipcodeCity { get => _zipcodeCity; set { if (string.Equals(_zipcodeCity, value, StringComparison.Ordinal)) return; _zipcodeCity = value; RaisePropertyChanged(); } }
        /// <summary>
        /// Computed on every read and never announced through PropertyChanged.
        /// </summary>
        public string CurrentYear { get => DateTime.Now.Year.ToString(); }
        /// <summary>
        /// Only this class can change it, so a view cannot write it back.
        /// </summary>
        public bool HasValidWasteCardNr { get => _hasValidWasteCardNr; private set { if (_hasValidWasteCardNr == value) return; _hasValidWasteCardNr = value; RaisePropertyChanged(); } }

        public ICommand OpenSettingsCommand
        {
            get
            {
                return openSettingsCommand
                ?? (openSettingsCommand = new Command(async arg => await OpenSettings(), arg => !openingPage));
            }
        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // Both flags start from a comparison with a fixed code, before the server is asked.
            HasWasteCardNr = Settings.WasteCardNr != "MP";
            HasValidWasteCardNr = HasWasteCardNr;
            Code = Settings.WasteCardNr ?? "";
            ZipcodeCity = Settings.Zipcode + " " + Settings.City;
            // Street Main, number 12 and addition A give "Main 12 A"; with an empty or null
            // addition the result is "Main 12".
            Street = Settings.Street + " " + Settings.HouseNr + (string.IsNullOrEmpty(Settings.HouseNrAddition) ? string.Empty : " " + Settings.HouseNrAddition);
            // Awaited before the analytics call, so the event is sent only after the check ends;
            // the check catches its own errors.
            await CheckValidityAsync();
            Analytics.TrackEvent(LogKeys.WasteCardOpened, new System.Collections.Generic.Dictionary<string, string>
            {
                { "RegionKey", Settings.RegionKey }
            });
        }

        private async Task OpenSettings()
        {
            if (openingPage) return;
            openingPage = true;
            try
            {
                await CoreMethods.PushPageModel<SettingsPageModel>(null, false, true);
            }
            finally
            {
                openingPage = false;
            }
        }

        public async Task CheckValidityAsync()
        {
            try
            {
                // Offline, nothing is checked and the flags keep the values set from Settings.
                if (CrossConnectivity.Current.IsConnected)
                {
                    ShowNetworkActivityIndicator();
                    var api = new NsiApi();
                    // A house number that is not a valid integer makes Convert.ToInt32 throw,
                    // which ends in the catch and leaves the flags as they were.
                    var civilian = new Civilian
                    {
                        Zipcode = Settings.Zipcode,
                        HouseNumber = Convert.ToInt32(Settings.HouseNr),
                        LoginName = Settings.WasteCardNr,
                        HouseNumberAddition = Settings.HouseNrAddition
                    };
                    var verifyResponse = await api.VerifyCivilian(civilian);
                    
                    // A null answer marks the card as missing and invalid, and any other answer
                    // marks it as present and valid, whatever its content.
                    if (verifyResponse == null)
                    {
                        HasWasteCardNr = false;
                        HasValidWasteCardNr = false;
                        return;
                    }

                    HasWasteCardNr = true;
                    HasValidWasteCardNr = true;
                }
            }
            catch (Exception ex)
            {
                // Errors are reported to App Center and not rethrown, so ViewIsAppearing
                // continues.
                Crashes.TrackError(ex);
            }
            finally
            {
                HideNetworkActivityIndicator();
            }
        }
    }
}
