/*
 * View model for a settings page that validates an address and optional waste card number, looks
 * them up remotely, and on success stores the result and refreshes region data. Save drives the
 * flow. ValidateSettings checks local rules, then ValidateOnline fills the address-derived fields.
 * CheckPersonalInfoChanged re-saves the alarm, and CheckRegionInfoValid fetches and caches region
 * info; only then are values written to Settings. The brokenRules list is shared by the validation
 * steps and read by Save, and the openingPage flag blocks the commands while another page or link
 * is being opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Akavache;
using FormsToolkit;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Interfaces;
using Torrito.Mobile.Afvalapp.Models;
using Torrito.Mobile.Afvalapp.Resx;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
    /// <summary>
    /// The user enters zipcode, house number, addition and waste card number. The remaining fields
    /// come from the remote lookup and are only written to Settings together with them.
    /// </summary>
    public class SettingsPageModel : BasePageModel
    {
        /// <summary>
        /// Set to true only after a new region was fetched and cached. Save then passes it to the
        /// previous page model on PopPageModel. Nothing in this class resets it.
        /// </summary>
        bool changedRegion;
        #region Async override methods

        /// <summary>
        /// The can-execute predicate of each of the four commands returns false while this is true.
        /// OpenAdditions also checks it directly before pushing a page.
        /// </summary>
        bool openingPage;
        string zipcode;
        string houseNr;
        /// <summary>
        /// Holds localized error messages. ValidateSettings clears it at the start of each run,
        /// ValidateSettings and ValidateOnline add to it, and Save joins it with newlines into one
        /// alert.
        /// </summary>
        List<string> brokenRules;

        ICommand saveCommand;
        ICommand openProclaimerCommand;
        ICommand openPrivacyPolicyCommand;
        ICommand openAdditionsCommand;

        string wasteCardNr;
        KeyValuePair<string, string> houseNrAddition;
        string street;
        string city;
        string objectCode;
        string regionKey;
        string subjectCode;
        bool hasAcceptedProclaimer;
        bool showWeight;
        long cityId;

        public string Zipcode
        {
            get { return zipcode; }
            set
            {
                if (string.Equals(zipcode, value, StringComparison.Ordinal))
                    return;

                // A new zipcode resets the addition to the empty-key "no addition" entry, because
                // a previously chosen addition belonged to the old address.
                zipcode = value;
                RaisePropertyChanged("Zipcode");

                HouseNrAddition = new KeyValuePair<string, string>(string.Empty, Afvalapp.Resx.AppResources.NoAddition);
            }
        }

        public string HouseNr
        {
            get { return houseNr; }
            set
            {
                if (string.Equals(houseNr, value, StringComparison.Ordinal))
                    return;

                houseNr = value;
                RaisePropertyChanged("HouseNr");

                // Same reset as for the zipcode: a changed house number drops any chosen addition.
                HouseNrAddition = new KeyValuePair<string, string>(string.Empty, Afvalapp.Resx.AppResources.NoAddition);
            }
        }

        public string WasteCardNr
        {
            get { return wasteCardNr; }
            set
            {
                if (string.Equals(wasteCardNr, value, StringComparison.Ordinal))
                    return;

                wasteCardNr = value;
                RaisePropertyChanged("WasteCardNr");
            }
        }

        /// <summary>
        /// Key is the value sent to the lookup and stored in Settings; Value is the display text.
        /// An empty Key means no addition. The equality check compares both Key and Value.
        /// </summary>
        public KeyValuePair<string, string> HouseNrAddition
        {
            get { return houseNrAddition; }
            set
            {
                if (EqualityComparer<KeyValuePair<string, string>>.Default.Equals(houseNrAddition, value))
                    return;

                houseNrAddition = value;
                RaisePropertyChanged("HouseNrAddition");
            }
        }

        /// <summary>
        /// Street, City, ObjectCode, SubjectCode, RegionKey, ShowWeight and CityId are set by
        /// ValidateOnline from the lookup result, not by the user.
        /// </summary>
        public string Street
        {
            get { return street; }
            set
            {
                if (string.Equals(street, value, StringComparison.Ordinal))
                    return;

                street = value;
                RaisePropertyChanged("Street");
            }
        }

        public string City
        {
            get { return city; }
            set
            {
                if (string.Equals(city, value, StringComparison.Ordinal))
                    return;

                city = value;
                RaisePropertyChanged("City");
            }
        }

        public string ObjectCode
        {
            get { return objectCode; }
            set
            {
                if (string.Equals(objectCode, value, StringComparison.Ordinal))
                    return;

                objectCode = value;
                RaisePropertyChanged("ObjectCode");
            }
        }

        public string SubjectCode
        {
            get { return subjectCode; }
            set
            {
                if (string.Equals(subjectCode, value, StringComparison.Ordinal))
                    return;

                subjectCode = value;
                RaisePropertyChanged("SubjectCode");
            }
        }

        public string RegionKey
        {
            get { return regionKey; }
            set
            {
                if (string.Equals(regionKey, value, StringComparison.Ordinal))
                    return;

                regionKey = value;
                RaisePropertyChanged("RegionKey");
            }
        }

        public bool HasAcceptedProclaimer
        {
            get { return hasAcceptedProclaimer; }
            set
            {
                if (hasAcceptedProclaimer == value)
                    return;

                hasAcceptedProclaimer = value;
                RaisePropertyChanged("HasAcceptedProclaimer");
            }
        }

        public bool ShowWeight
        {
            get { return showWeight; }
            set
            {
                if (showWeight == value)
                    return;

                showWeight = value;
                RaisePropertyChanged("ShowWeight");
            }
        }

        public long CityId
        {
            get { return cityId; }
            set
            {
                if (cityId == value)
                    return;

                cityId = value;
                RaisePropertyChanged("CityId");
            }
        }

        /// <summary>
        /// Each command is created on first access and then reused. Exceptions inside Save are
        /// caught there, so they do not escape the async lambda.
        /// </summary>
        public ICommand SaveCommand => saveCommand ?? (saveCommand = new Command(async (arg) => { await Save(); }, (arg) => !openingPage));

        public ICommand OpenProclaimerCommand =>
            openProclaimerCommand ?? (openProclaimerCommand = new Command(async (arg) => { await OpenProclaimer(); },
                                                                          (arg) => !openingPage));

        public ICommand OpenPrivacyPolicyCommand => openPrivacyPolicyCommand ?? (openPrivacyPolicyCommand = new Command(async (arg) => { await OpenPrivacyPolicy(); }, (arg) => !openingPage));

        public ICommand OpenAdditionsCommand => openAdditionsCommand ?? (openAdditionsCommand = new Command(async (arg) => { await OpenAdditions(); }, (arg) => !openingPage));

        /// <summary>
        /// The order matters. Setting Zipcode and HouseNr each reset HouseNrAddition, so the stored
        /// addition must be assigned last or it would be overwritten.
        /// </summary>
        public SettingsPageModel()
        {
            brokenRules = new List<string>();

            Zipcode = Settings.Zipcode;
            HasAcceptedProclaimer = Settings.HasAcceptedProclaimer;
            // The stored number carries an "MP" prefix that Save adds back. For example, stored
            // "MP12345" shows as "12345". A stored bare "MP", written when the field was empty,
            // shows as an empty string.
            WasteCardNr = Settings.WasteCardNr.Replace("MP", string.Empty);
            HouseNr = Settings.HouseNr;
            // A stored addition is used as both key and display text. An empty stored value maps
            // to the "no addition" entry.
            HouseNrAddition = string.IsNullOrEmpty(Settings.HouseNrAddition) ? new KeyValuePair<string, string>(string.Empty, Afvalapp.Resx.AppResources.NoAddition) : new KeyValuePair<string, string>(Settings.HouseNrAddition, Settings.HouseNrAddition);
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // The permission request runs only on iOS and is posted to the main thread.
            if (Device.RuntimePlatform == Device.iOS)
            {
                Device.BeginInvokeOnMainThread(async () => await AskForLocationPermissions());
            }
        }

        /// <summary>
        /// When location is not yet granted, this may first show an explanation alert and then
        /// requests the permission.
        /// </summary>
        public async Task AskForLocationPermissions()
        {
            if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location) != PermissionStatus.Granted)
            {
                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location))
                {
                    await UserDialogs.Instance.AlertAsync(Afvalapp.Resx.AppResources.NeedPermissionText, Afvalapp.Resx.AppResources.NeedPermissionTitle, Afvalapp.Resx.AppResources.Ok);
                }

                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);

                if (results.ContainsKey(Permission.Location))
                {
                    var status = results[Permission.Location];
                }
            }
        }

        /// <summary>
        /// When a page pushed from here returns a string pair, it becomes the chosen addition. Any
        /// other returned data is ignored.
        /// </summary>
        public override void ReverseInit(object returnedData)
        {
            base.ReverseInit(returnedData);

            if (returnedData is KeyValuePair<string, string>)
                HouseNrAddition = (KeyValuePair<string, string>)returnedData;
        }

        async Task OpenProclaimer()
        {
            // openingPage stays true while the modal page is pushed and is reset once the push
            // completes.
            openingPage = true;
            await CoreMethods.PushPageModel<ProclaimerPageModel>(null, true);
            openingPage = false;
        }

        async Task OpenPrivacyPolicy()
        {
            openingPage = true;
            // The link is opened through the platform launcher from the dependency service, with
            // the commands blocked meanwhile.
            await DependencyService.Get<ILauncher>().OpenAsync(new Uri("https://waste-operator.example/privacyverklaring"));
            openingPage = false;
        }

        async Task OpenAdditions()
        {
            int houseNrToCheck;
            // Both fields must be non-empty after sanitizing, and the house number must parse as
            // an int. For example, "12a" fails the parse and shows the invalid-combination alert.
            // The same alert also appears when a page is already being opened.
            if (!string.IsNullOrEmpty(HouseNr.Sanitize()) && !string.IsNullOrEmpty(Zipcode.Sanitize()) && int.TryParse(HouseNr, out houseNrToCheck) && !openingPage)
            {
                openingPage = true;

                // The additions page receives the zipcode and numeric house number. The chosen
                // addition comes back through ReverseInit.
                await CoreMethods.PushPageModel<AdditionPageModel>(new Civilian { Zipcode = Zipcode, HouseNumber = houseNrToCheck });

                openingPage = false;
            }
            else
                MessagingUtils.SendErrorAlert(Afvalapp.Resx.AppResources.InvalidZipcodeCombo);
        }

        async Task Save()
        {
            try
            {
                // The loading dialog shown here is hidden in the finally block on every exit path,
                // including the early return after a failed region check.
                UserDialogs.Instance.ShowLoading(Resx.AppResources.Saving);
                ShowNetworkActivityIndicator();

                var validationResult = await ValidateSettings();
                if (validationResult.isValid)
                {
                    // This must run before the Settings writes below, because it compares the
                    // stored values with the new ones.
                    await CheckPersonalInfoChanged();

                    // When the region is missing or unsupported, nothing below runs, so none of
                    // the new values are stored.
                    if (!await CheckRegionInfoValid())
                        return;

                    //Save new settings
                    Settings.Zipcode = Zipcode.Sanitize();
                    Settings.HasAcceptedProclaimer = HasAcceptedProclaimer;
                    // The prefix is added even when the field is empty, so an empty entry is
                    // stored as "MP".
                    Settings.WasteCardNr = "MP" + WasteCardNr.Sanitize();
                    Settings.HouseNr = HouseNr.Sanitize();
                    Settings.HouseNrAddition = HouseNrAddition.Key.Sanitize();
                    Settings.HasCompletedSettings = true;
                    Settings.ObjectCode = ObjectCode;
                    Settings.Street = Street;
                    Settings.City = City;
                    Settings.RegionKey = RegionKey;
                    Settings.ShowWeights = ShowWeight;
                    Settings.CityId = CityId;
                    Settings.SubjectCode = SubjectCode;

                    MessagingService.Current.SendMessage(MessageKeys.PersonalInformationChanged);

                    // When reporting is no longer allowed for the new settings, pending report
                    // data is discarded and reports are switched off.
                    if (!await ReportCategoryHelper.IsReportingAllowedAsync(true))
                    {
                        App.ReportData = new ReportData();
                        Settings.AllowReports = false;
                    }

                    // WasChanged is "True" when the user was editing existing settings rather than
                    // completing the first-run setup.
                    Analytics.TrackEvent(LogKeys.SettingsSaved, new Dictionary<string, string> { { "WasChanged", (!Settings.StartedWithSettings).ToString() }, { "WasteCardNr", WasteCardNr }, { "Zipcode", Zipcode }, { "HouseNr", HouseNr }, { "RegionKey", RegionKey } });


                    ClearCache();

                    MessagingService.Current.SendMessage(MessageKeys.ForceReloadItems);

                    // During first-run setup the app switches to its main page. Otherwise this
                    // page is popped and changedRegion is handed back.
                    if (Settings.StartedWithSettings)
                    {
                        Settings.StartedWithSettings = false;
                        App.Instance.SwitchToMainPage();
                    }
                    else
                    {
                        await CoreMethods.PopPageModel(changedRegion);
                    }
                }
                else
                {
                    // Messages are chosen in priority order: any broken rules first, then a
                    // request failure when validation threw, and otherwise a generic save error.
                    Settings.HasCompletedSettings = false;

                    if (brokenRules.Any())
                    {
                        MessagingUtils.SendErrorAlert(string.Join("\n", brokenRules));
                    }
                    else if (validationResult.ex != null)
                        MessagingUtils.SendErrorAlert(Resx.AppResources.SettingsRequestFailed);
                    else
                        MessagingUtils.SendErrorAlert(Resx.AppResources.CouldntSaveSettings);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);

                MessagingUtils.SendErrorAlert(Resx.AppResources.CouldntSaveSettings);
            }
            finally
            {
                HideNetworkActivityIndicator();
                UserDialogs.Instance.HideLoading();
            }
        }

        async Task<bool> CheckRegionInfoValid()
        {
            // An empty RegionKey means the lookup returned no region for the address, or
            // ValidateOnline did not run successfully.
            if (string.IsNullOrEmpty(RegionKey))
            {
                Settings.HasCompletedSettings = false;
                Afvalapp.Helpers.MessagingUtils.SendErrorAlert(Resx.AppResources.RegionNotSupported);
                return false;
            }

            // Settings.RegionKey is set before the remote call so that GetRemoteRegionInfoAsync
            // fetches the new region. On no result or any exception it is put back to the
            // previous key, so a failed fetch leaves the stored region unchanged.
            if (Settings.RegionKey != RegionKey)
            {
                var originalRegionKey = Settings.RegionKey;
                Settings.RegionKey = RegionKey;

                try
                {
                    // This replaces the text of the loading dialog that Save already shows.
                    UserDialogs.Instance.ShowLoading(Resx.AppResources.RetreivingRegionInfo);

                    // The whole local cache is cleared before the new region is inserted under
                    // "region", so no data from the old region remains.
                    var cache = Akavache.BlobCache.LocalMachine;
                    var apiRegion = await GetRemoteRegionInfoAsync();

                    if (apiRegion != null)
                    {
                        //Clear local cache first
                        await cache.InvalidateAll();

                        await cache.InsertObject("region", apiRegion);

                        changedRegion = true;

                        Settings.AllowCalendar = apiRegion.UsesCalendar;
                        MessagingService.Current.SendMessage(MessageKeys.ForceReloadItems);
                        MessagingService.Current.SendMessage(MessageKeys.RegionInformationChanged);

                        // After a region change the device is registered again with the stored
                        // token, when a push service is available.
                        var pushNotifications = DependencyService.Get<IPushNotifications>();
                        if (pushNotifications != null)
                        {
                            await pushNotifications.RegisterDevice(Settings.DeviceToken);
                        }
                    }
                    else
                    {
                        // The unsupported key is not kept, as the other settings stay old.
                        Settings.RegionKey = originalRegionKey;
                        Settings.HasCompletedSettings = false;
                        Afvalapp.Helpers.MessagingUtils.SendErrorAlert(Resx.AppResources.RegionNotSupported);
                        return false;
                    }
                }
                catch
                {
                    Settings.RegionKey = originalRegionKey;
                    throw;
                }
            }
            else
            {
                // For an unchanged region, only the calendar flag is refreshed. A null result
                // keeps the old flag and still counts as valid.
                var apiRegion = await GetRemoteRegionInfoAsync();

                if (apiRegion != null)
                {
                    Settings.AllowCalendar = apiRegion.UsesCalendar;

                    MessagingService.Current.SendMessage(MessageKeys.RegionInformationChanged);
                }
            }

            return true;
        }

        /// <summary>
        /// A new API client is created on each call.
        /// </summary>
        async Task<Models.Region> GetRemoteRegionInfoAsync()
        {
            var api = new RegionalApi();
            return await api.GetRegion();
        }

        async Task CheckPersonalInfoChanged()
        {
            // The alarm is updated only when a stored value exists and differs from the sanitized
            // new one. A first-time setup with empty stored values skips this.
            if ((!string.IsNullOrEmpty(Settings.Zipcode) && Settings.Zipcode != Zipcode.Sanitize())
                           || (!string.IsNullOrEmpty(Settings.HouseNr) && Settings.HouseNr != HouseNr.Sanitize())
                           || (!string.IsNullOrEmpty(Settings.HouseNrAddition) && Settings.HouseNrAddition != HouseNrAddition.Key.Sanitize()))
            {
                UserDialogs.Instance.ShowLoading(AppResources.UpdateAlarm);
                var api = new NotificationsApi();
                // The existing alarm preferences are re-sent with the ObjectCode that
                // ValidateOnline just filled in for the new address.
                await api.SaveAlarm(new Alarm
                {
                    AlertHour = Settings.AlarmHour,
                    DayType = Settings.AlarmDayType,
                    InstallationId = Settings.InstallId,
                    IsActive = Settings.AlarmEnabled,
                    ObjectCode = ObjectCode,
                    HasAlertBio = Settings.AlarmReceiveBio,
                    HasAlertPaper = Settings.AlarmReceivePaper,
                    HasAlertBestBag = Settings.AlarmReceiveBest,
                    HasAlertPlastic = Settings.AlarmReceivePlastic,
                    HasAlertChristmas = Settings.AlarmReceiveChristmas,
                    HasAlertGeneralWaste = Settings.AlarmReceiveGeneral,
                    HasAlertPruningWaste = Settings.AlarmReceivePruning,
                    Language = App.Language,
                    Platform = Device.RuntimePlatform == Device.iOS ? "apns" : "gcm"
                });
            }
        }

        /// <summary>
        /// isValid is true only when no rule was broken. ex is non-null only when an exception was
        /// thrown, in which case isValid is false.
        /// </summary>
        async Task<(bool isValid, Exception ex)> ValidateSettings()
        {
            try
            {
                brokenRules.Clear();

                var zipcode = Zipcode.Sanitize();
                var houseNr = HouseNr.Sanitize();
                var wasteCardNr = WasteCardNr.Sanitize();
                // Every rule is checked without stopping early, so the user sees all problems at
                // once.
                if (!HasAcceptedProclaimer)
                    brokenRules.Add(Resx.AppResources.ProclaimerNotAccepted);

                if (string.IsNullOrEmpty(zipcode) || string.IsNullOrEmpty(houseNr))
                    brokenRules.Add(Resx.AppResources.SettingsIncomplete);

                // The pattern is four digits, optional whitespace, then two uppercase letters. It
                // is not anchored and is case-sensitive: "1234 AB" matches, "1234ab" does not.
                var regexZipcode = new Regex("(\\d{4})\\s*([A-Z]{2})");
                if (regexZipcode.Matches(zipcode).Count == 0)
                {
                    brokenRules.Add(Resx.AppResources.InvalidZipcode);
                }

                int houseNrToCheck;
                // When parsing fails, houseNrToCheck is 0, and that value still goes to the online
                // check.
                if (!int.TryParse(houseNr, out houseNrToCheck))
                    brokenRules.Add(Resx.AppResources.InvalidHouseNr);

                int wasteCardNrToCheck;
                // The waste card number is optional and is checked only when present.
                if (!string.IsNullOrEmpty(wasteCardNr) && !int.TryParse(wasteCardNr, out wasteCardNrToCheck))
                    brokenRules.Add(Resx.AppResources.InvalidWasteCardNr);

                // The online check runs even when local rules already failed, so it can add
                // further messages.
                await ValidateOnline(houseNrToCheck);

                // Each known message is mapped to a short code for analytics. The no-internet
                // message has no code, so it does not appear in the list.
                if (brokenRules.Count > 0)
                {
                    var brokenRuleTrack = new List<string>();
                    if (brokenRules.Contains(AppResources.ProclaimerNotAccepted)) brokenRuleTrack.Add("PCA");
                    if (brokenRules.Contains(AppResources.SettingsIncomplete)) brokenRuleTrack.Add("SI");
                    if (brokenRules.Contains(AppResources.InvalidZipcode)) brokenRuleTrack.Add("IZ");
                    if (brokenRules.Contains(AppResources.InvalidHouseNr)) brokenRuleTrack.Add("IHN");
                    if (brokenRules.Contains(AppResources.InvalidWasteCardNr)) brokenRuleTrack.Add("IWCN");
                    if (brokenRules.Contains(AppResources.InvalidWasteCardCombo)) brokenRuleTrack.Add("IWCC");
                    if (brokenRules.Contains(AppResources.NoAdditionSelected)) brokenRuleTrack.Add("NAS");

                    Analytics.TrackEvent(LogKeys.SettingsInvalid, new Dictionary<string, string> { { "WasteCardNr", WasteCardNr }, { "Zipcode", Zipcode }, { "HouseNr", HouseNr + HouseNrAddition.Value }, { "BrokenRules", string.Join(",", brokenRuleTrack) }, { "RegionKey", RegionKey } });
                }

                return (brokenRules.Count == 0, null);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return (false, ex);
            }
        }

        async Task ValidateOnline(int houseNrToCheck)
        {
            // Without a connection the lookup is skipped and a no-internet rule is added, which
            // makes the settings invalid.
            if (CrossConnectivity.Current.IsConnected)
            {
                var api = new NsiApi();
                var civilian = new Civilian
                {
                    Zipcode = Zipcode.Sanitize(),
                    HouseNumber = houseNrToCheck,
                    LoginName = string.IsNullOrEmpty(WasteCardNr) ? WasteCardNr : "MP" + WasteCardNr,
                    HouseNumberAddition = HouseNrAddition.Key.Sanitize()
                };
                var result = await api.VerifyCivilian(civilian);
                if (result == null)
                {
                    // When no match is found, the message blames the waste card combination if a
                    // card number was entered, and otherwise a missing addition.
                    if (!string.IsNullOrEmpty(WasteCardNr))
                        brokenRules.Add(AppResources.InvalidWasteCardCombo);
                    else
                        brokenRules.Add(AppResources.NoAdditionSelected);
                }

                else
                {
                    // These values fill the derived fields that Save stores and that
                    // CheckRegionInfoValid uses through RegionKey.
                    Street = result.Street;
                    City = result.City;
                    ObjectCode = result.ObjectCode;
                    RegionKey = result.Municipality.RegionKey;
                    ShowWeight = result.Municipality.ShowWeight;
                    CityId = result.MunicipalityId;
                    SubjectCode = result.SubjectCode;
                }
            }
            else
                brokenRules.Add(AppResources.SettingsNoInternet);
        }
        #endregion
    }
}
