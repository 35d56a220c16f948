/*
 * Boots the cross-platform app and wires up its lifecycle. The constructor sets the culture and
 * may re-verify the stored address against an API to fill in missing municipality codes. It then
 * shows either the settings page or the menu-driven main page, depending on whether setup is
 * complete. OnStart creates an installation id, starts AppCenter, registers for push, sends usage
 * logs and pushes local alarm settings to the server, then runs OnResume. OnResume tracks
 * connectivity, clears language-dependent cache entries when the language changed and may warn
 * that NSI is offline. Shared state lives in the static Settings values and the Akavache local
 * cache, and screens learn of changes through MessagingService messages.
 */
using Akavache;
using FormsToolkit;
using FreshMvvm;
using Torrito.Mobile.Afvalapp.Converters;
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Interfaces;
using Torrito.Mobile.Afvalapp.Models;
using Torrito.Mobile.Afvalapp.Resx;
using Torrito.Mobile.Afvalapp.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System.Reactive.Linq;
using Plugin.DeviceInfo;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
    public partial class App : Application
    {
        /// <summary>
        /// Cultures the app supports; Language matches the device culture against these by
        /// two-letter prefix.
        /// </summary>
        private static readonly List<string> ValidLanguages = new List<string>
        {
            "nl-NL",
            "en-US"
        };

        /// <summary>
        /// Picks the first supported culture whose name starts with the device's two-letter
        /// language code. A device reporting "nl" gives "nl-NL" and "en" gives "en-US", while "de"
        /// matches nothing and falls back to "en-US".
        /// </summary>
        public static string Language
        {
            get
            {
                // test for valid language
                var valid = ValidLanguages.FirstOrDefault(x => x.StartsWith(CultureInfo.CurrentCulture.TwoLetterISOLanguageName, StringComparison.Ordinal));
                if (valid == null)
                    return "en-US"; // return a default if not valid

                return valid;
            }
        }

        /// <summary>
        /// Set to the running App by the constructor so other code can reach its public methods
        /// such as GetResource and OpenNewsItem.
        /// </summary>
        public static App Instance;

        public App()
        {
            Instance = this;

            // Only iOS and Android ask the platform ILocalize service for the culture. It is
            // applied to AppResources and the locale before InitializeComponent, so resource
            // lookups made while the XAML loads use it.
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                var ci = DependencyService.Get<Interfaces.ILocalize>().GetCurrentCultureInfo();
                AppResources.Culture = ci;
                DependencyService.Get<Interfaces.ILocalize>().SetLocale(ci);
            }

            InitializeComponent();

            // Runs only for an installation that finished setup but has CityId 0 and whose house
            // number parses as an integer. The address is sent for verification to recover the
            // municipality, subject and object codes.
            if (!string.IsNullOrEmpty(Settings.InstallId) && Settings.HasCompletedSettings && Settings.CityId == 0 &&
                int.TryParse(Settings.HouseNr.Sanitize(), out int houseNr))
            {
                // Validate city ID
                var civilian = new Civilian
                {
                    Zipcode = Settings.Zipcode.Sanitize(),
                    HouseNumber = houseNr,
                    LoginName = Settings.WasteCardNr,
                    HouseNumberAddition = Settings.HouseNrAddition.Sanitize()
                };

                var nsiApi = new NsiApi();
                // The verification is not awaited. The constructor goes on to show a page straight
                // away, and the continuation may later overwrite the codes or replace that page.
                nsiApi.VerifyCivilian(civilian)
                    .ContinueWith(verifyTask =>
                    {
                        if (verifyTask.Exception != null)
                        {
                            // Nothing observes this continuation, so the failure is tracked here;
                            // the check runs again on the next start.
                            Crashes.TrackError(verifyTask.Exception.InnerException);
                            return;
                        }

                        // A non-null result fills in the three codes; a null result means the
                        // stored address was not accepted, so the user is sent back to the
                        // settings page.
                        if (verifyTask.Result != null)
                        {
                            Settings.CityId = verifyTask.Result.MunicipalityId;
                            Settings.SubjectCode = verifyTask.Result.SubjectCode;
                            Settings.ObjectCode = verifyTask.Result.ObjectCode;
                        }
                        else
                        {
                            // The flag is set before switching so the settings page knows it was
                            // opened at startup. The continuation runs on a pool thread, so the
                            // page is swapped on the main thread.
                            Settings.StartedWithSettings = true;
                            Device.BeginInvokeOnMainThread(SwitchToSettingsPage);
                        }
                    });
            }

            // The first page is chosen from HasCompletedSettings alone, and StartedWithSettings
            // records whether the settings page is the starting screen.
            if (Settings.HasCompletedSettings)
            {
                Settings.StartedWithSettings = false;
                SwitchToMainPage();
            }
            else
            {
                Settings.StartedWithSettings = true;
                SwitchToSettingsPage();
            }
        }

        /// <summary>
        /// Replaces the whole root page with a navigation stack whose first page is the settings
        /// page, with the MainBarColor resource as bar colour and white bar text.
        /// </summary>
        public void SwitchToSettingsPage()
        {
            var settingsPage = FreshPageModelResolver.ResolvePageModel<SettingsPageModel>();

            MainPage = new FreshNavigationContainer(settingsPage)
            {
                BarBackgroundColor = ThemeColor.FromResource("MainBarColor"),
                BarTextColor = Color.White,
            };
        }

        /// <summary>
        /// Builds the menu root: Init sets the menu title and icon, then each AddPage registers one
        /// page model under a key, in the order listed. After the root is swapped, region info is
        /// refreshed on a background task that is not awaited.
        /// </summary>
        public void SwitchToMainPage()
        {
            var customNavigation = new CustomNavigation();

            customNavigation.Init("Menu", "hamburger.png");
            customNavigation.AddPage<DashboardPageModel>("Dashboard");
            customNavigation.AddPage<NewsPageModel>("News");
            customNavigation.AddPage<WasteCalendarPageModel>("WasteCalendar");
            customNavigation.AddPage<ReportOverviewPageModel>("ReportOverview");
            customNavigation.AddPage<AlarmPageModel>("Notifications");
            customNavigation.AddPage<WasteCardPageModel>("WasteCard");
            customNavigation.AddPage<WasteCollectionsPageModel>("WasteCollection");
            customNavigation.AddPage<WasteItemsPageModel>("WasteItem");
            customNavigation.AddPage<TipsPageModel>("Tips");
            customNavigation.AddPage<WasteDisposalPageModel>("WasteDisposal");
            customNavigation.AddPage<ParksPageModel>("Parks");
            customNavigation.AddPage<StoresPageModel>("Stores");
            customNavigation.AddPage<ContactPageModel>("Contact");
            customNavigation.AddPage<AboutPageModel>("About");
            customNavigation.AddPage<AboutAppPageModel>("AboutThisApp");

            MainPage = customNavigation;

            Task.Factory.StartNew(() =>
            {
                return UpdateRegionInfo();
            });
        }

        /// <summary>
        /// Fetches the region from the server. When one comes back, it is cached under the "region"
        /// key, AllowCalendar is set from UsesCalendar and RegionInformationChanged is announced.
        /// When the fetch yields null, the cache and the toggle keep their previous values and no
        /// message is sent.
        /// </summary>
        private async Task UpdateRegionInfo(bool force = false)
        {
            var cache = Akavache.BlobCache.LocalMachine;

            // A couple of settings are saved server side
            // Retrieve these settings aynschronously
            // Update app, once we find an answer
            var region = await GetRemoteRegionInfoAsync();

            if (region != null)
            {
                await cache.InsertObject("region", region);

                // BEGIN - FEATURE TOGGLES ##
                // ALlowCalendar is set, based on the RegionInformation endpoint
                Settings.AllowCalendar = region.UsesCalendar;

                MessagingService.Current.SendMessage(MessageKeys.RegionInformationChanged);
            }
        }

        /// <summary>
        /// Returns null both when the device is offline and when the call throws, so callers treat
        /// the two alike and skip the update.
        /// </summary>
        private async Task<Models.Region> GetRemoteRegionInfoAsync()
        {
            try
            {
                // check connectivity
                if (!CrossConnectivity.Current.IsConnected)
                    return null;

                var api = new RegionalApi();
                return await api.GetRegion();
            }
            catch (Exception)
            {
                return null;
            }
        }

        protected override void OnStart()
        {
            // A new id is made only while InstallId still equals the string form of Guid.Empty.
            // The GUID's four hyphens are removed, leaving 32 hex characters. This first log
            // carries only placeholder address values.
            if (Settings.InstallId == Guid.Empty.ToString())
            {
                Settings.InstallId = Guid.NewGuid().ToString().Replace("-", "");

                // Now we can send a custom log
                SendCustomAppUsageLog(true);
            }

            // Starts the Analytics and Crashes services that the TrackEvent and TrackError calls
            // in this class report through.
            AppCenter.Start("ios=YOUR_IOS_APP_SECRET;android=YOUR_ANDROID_APP_SECRET;",
                typeof(Analytics), typeof(Crashes));

            // Push registration runs only when a device token is already stored and a platform
            // IPushNotifications implementation is registered. It runs in a background task that
            // OnStart does not wait for.
            if (!string.IsNullOrEmpty(Settings.DeviceToken))
            {
                var push = DependencyService.Get<IPushNotifications>();

                if (push != null)
                {
                    // Register device in background task
                    Task.Factory.StartNew(() =>
                    {
                        return push.RegisterDevice(Settings.DeviceToken);
                    });
                }
            }

            // A full usage log is sent on every start whenever house number, installation id and
            // zip code are all present, not only on first install.
            if (IsUserLoggedIn())
            {
                // Now we can send a custom log
                SendCustomAppUsageLog(false);
            }

            // AppStarted is tracked only for users with a region key, tagged with that key.
            if (!string.IsNullOrEmpty(Settings.RegionKey))
            {
                Analytics.TrackEvent(LogKeys.AppStarted, new Dictionary<string, string> { { "RegionKey", Settings.RegionKey } });
            }

            // Migrate alarm settings to server
            if (Settings.AlarmEnabled)
            {
                // When alarms are enabled locally, this whole configuration is sent to the server
                // on each start without waiting for the result. It includes the current language
                // and the push platform, "apns" on iOS and "gcm" otherwise.
                var api = new NotificationsApi();
                var alarm = new Alarm
                {
                    IsActive = Settings.AlarmEnabled,
                    AlertHour = Settings.AlarmHour,
                    DayType = Settings.AlarmDayType,
                    InstallationId = Settings.InstallId,
                    ObjectCode = Settings.ObjectCode,
                    HasAlertBio = Settings.AlarmReceiveBio,
                    HasAlertPaper = Settings.AlarmReceivePaper,
                    HasAlertBestBag = Settings.AlarmReceiveBest,
                    HasAlertPlastic = Settings.AlarmReceivePlastic,
                    HasAlertChristmas = Settings.AlarmReceiveChristmas,
                    HasAlertGeneralWaste = Settings.AlarmReceiveGeneral,
                    HasAlertPruningWaste = Settings.AlarmReceivePruning,
                    Language = Language,
                    Platform = Device.RuntimePlatform == Device.iOS ? "apns" : "gcm"
                };

                Task.Factory.StartNew(() =>
                {
                    return api.SaveAlarm(alarm);
                });
            }

            // Calling OnResume here makes the first start run the same connectivity, cache and NSI
            // checks as a resume.
            OnResume();
        }

        public void CheckIsReportingAllowed()
        {
            // Reporting is checked only for a logged-in user whose waste card number is not "MP".
            if (Settings.WasteCardNr != "MP" && IsUserLoggedIn())
            {
                ReportCategoryHelper.IsReportingAllowed(true);
            }
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
            Settings.IsConnected = CrossConnectivity.Current.IsConnected;
            // Subscribed on every resume and removed in OnSleep, so the handler is attached while
            // the app is in the foreground.
            CrossConnectivity.Current.ConnectivityChanged += ConnectivityChanged;

            // disable .ToLocalTime().
            BlobCache.ForcedDateTimeKind = DateTimeKind.Local;

            // CurrentLanguage holds the language seen on an earlier resume. When the device
            // language differs, the listed cache keys are invalidated and screens are told to
            // reload. The new language is then stored so this happens once per change.
            if (Settings.CurrentLanguage != Language)
            {
                // The daterange in NEWS depends on the server language
                // Since this changed, we need to reset the cache for a couple tables, too.
                BlobCache.LocalMachine.Invalidate(new List<string>
                {
                    "about",
                    "contact",
                    "news",
                    "parks",
                    "stores",
                    "tips",
                    "recycleItem_RecycleIntake",
                    "recycleItem_RecycleRetrieval",
                    "wasteItems"
                });

                // And refresh!
                MessagingService.Current.SendMessage(MessageKeys.ForceReloadItems);
                Settings.CurrentLanguage = Language;
            }

            // The NSI check runs on the thread pool, so resuming is not held up by the network
            // call or the dialog.
            Task.Run(async () =>
            {
                await AlertIfNSISynchronizing();
            });

            // Sent on every resume so listeners can re-read the push settings.
            MessagingService.Current.SendMessage(MessageKeys.PushSettingsChanged);
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
            CrossConnectivity.Current.ConnectivityChanged -= ConnectivityChanged;
        }

        /// <summary>
        /// Keeps the last known state in Settings.IsConnected to detect transitions. Any change
        /// sends ConnectivityChanged for the menu, while only a drop from connected to disconnected
        /// shows the offline alert and logs ConnectionDropped.
        /// </summary>
        protected async void ConnectivityChanged(object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs e)
        {
            bool previousValue = Settings.IsConnected;
            Settings.IsConnected = e.IsConnected;

            if (previousValue != e.IsConnected)
            {
                // Backed up for the menu listing (WifFi on/off)
                MessagingService.Current.SendMessage(MessageKeys.ConnectivityChanged);
            }

            if (previousValue == true && e.IsConnected == false)
            {
                // User went offline
                // We cannot load the latest news
                // We cannot load the parks
                // We cannot load the stores
                // We cannot load contact information
                // The calendar will not load
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(AppResources.OfflineMessage, AppResources.ConnectionLost, "OK");

                // Track that the menu is online/offline
                Analytics.TrackEvent(LogKeys.ConnectionDropped, new Dictionary<string, string> { { "RegionKey", Settings.RegionKey } });
            }
        }

        /// <summary>
        /// Looks up a text with a region-specific override first. For text "Foo" and RegionKey "R1"
        /// it tries "Foo_R1", then "Foo", and if neither exists returns "Foo" itself, so a missing
        /// resource shows its key rather than null.
        /// </summary>
        public string GetResource(string text)
        {
            if (Settings.RegionKey != null)
            {
                var region = AppResources.ResourceManager.GetString($"{text}_{Settings.RegionKey}");
                if (region != null)
                {
                    return region;
                }
            }

            var common = AppResources.ResourceManager.GetString(text);
            if (common != null)
            {
                return common;
            }

            return text;
        }

        /// <summary>
        /// Guards AlertIfNSISynchronizing so that at most one NSI alert is in progress at a time.
        /// </summary>
        bool _showNsiPopup = true;

        private async Task AlertIfNSISynchronizing()
        {
            if (!_showNsiPopup)
            {
                return;
            }

            // Cleared before the awaits, so a resume during the request or while the dialog is
            // open returns early. It is set back to true only after an alert was shown, not when
            // the settings are null or NSI is online.
            _showNsiPopup = false;
            var api = new RegionalApi();
            var settings = await api.GetNsiSettings();

            if (settings == null || !settings.IsNsiOffline)
            {
                return;
            }

            // The start and end of the offline window are formatted as 24-hour times, such as
            // 22:00 and 06:00, and substituted into the NsiSyncingMessage text. Both texts go
            // through GetResource, so a region can override them.
            var text = string.Format(GetResource("NsiSyncingMessage"), settings.NsiBeginOfflineTime.ToString("HH:mm"), settings.NsiEndOfflineTime.ToString("HH:mm"));
            await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(text, GetResource("NsiSyncingTitle"));
            _showNsiPopup = true;
        }

        /// <summary>
        /// Shared report data, reachable from any page model through App.ReportData.
        /// </summary>
        public static ReportData ReportData = new ReportData();

        /// <summary>
        /// Sends one usage log to the server in a background task that is not awaited. With
        /// sendUnknown the address fields hold fixed placeholder values and no municipality.
        /// Otherwise they come from Settings, with an empty card number replaced by "Unknown".
        /// </summary>
        private void SendCustomAppUsageLog(bool sendUnknown)
        {
            // Now we can send a custom log
            var api = new RegionalApi();
            // Any platform other than Android or iOS is reported as "unknown".
            string osType = "unknown";
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    osType = "android";
                    break;

                case Device.iOS:
                    osType = "ios";
                    break;
            }

            var deviceModel = CrossDeviceInfo.Current.Model;
            if (Device.RuntimePlatform == Device.iOS)
            {
                // iOS returns the machinename, which is way to cryptic.
                var info = DependencyService.Get<IModelInfoService>();
                deviceModel = info.GetIosModelName();
            }

            // Unknown device - according to our business rules CardNumber is set to 'Unknown',
            // But switched to 'N/A' on the server. It's not useful, but it's our biz rules.
            if (sendUnknown)
            {
                Task.Factory.StartNew(async () =>
                {
                    await api.SendAppUsageLog(new AppUsage
                    {
                        CardNumber = "Unknown",
                        HouseNumber = "N/A",
                        HouseNumberAddition = "Unknown",
                        InstallationId = Settings.InstallId,
                        RegionKey = "Unknown",
                        OsType = osType,
                        ZipCode = "Unknown",
                        DeviceName = deviceModel,
                        MunicipalityId = null
                    });
                });

                return;
            }

            Task.Factory.StartNew(async () =>
            {
                await api.SendAppUsageLog(new AppUsage
                {
                    CardNumber = string.IsNullOrEmpty(Settings.WasteCardNr) ? "Unknown" : Settings.WasteCardNr,
                    HouseNumber = Settings.HouseNr,
                    HouseNumberAddition = Settings.HouseNrAddition,
                    InstallationId = Settings.InstallId,
                    RegionKey = Settings.RegionKey,
                    OsType = osType,
                    ZipCode = Settings.Zipcode,
                    DeviceName = deviceModel,
                    MunicipalityId = Settings.CityId
                });
            });
        }

        /// <summary>
        /// A user counts as logged in when house number, installation id and zip code are all
        /// non-empty; card number and city are not checked.
        /// </summary>
        private bool IsUserLoggedIn()
        {
            return
                !string.IsNullOrEmpty(Settings.HouseNr) &&
                !string.IsNullOrEmpty(Settings.InstallId) &&
                !string.IsNullOrEmpty(Settings.Zipcode);
        }

        /// <summary>
        /// Asks whether to open a news item by id and, if the user confirms, opens its detail page.
        /// It returns silently when offline or when the server has no such item, and any exception
        /// is reported to Crashes rather than thrown.
        /// </summary>
        public async Task OpenNewsItem(int newsId)
        {
            try
            {
                if (!CrossConnectivity.Current.IsConnected)
                    return;

                var api = new RegionalApi();
                // The item is requested in the language chosen by the Language property.
                var remoteNewsItem = await api.GetNewsById(newsId, Language);
                if (remoteNewsItem == null)
                    return;

                if (await MessagingUtils.SendQuestion(AppResources.MenuNews, remoteNewsItem.Title, "Open nieuwsbericht", "Annuleren"))
                {
                    // The page is resolved and pushed on the main thread, and nothing is pushed
                    // when the root page is not a FreshMvvm navigation service.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        var page = FreshPageModelResolver.ResolvePageModel<NewsDetailPageModel>(remoteNewsItem);
                        if (!(MainPage is IFreshNavigationService navigationService))
                            return;

                        navigationService.PushPage(page, null, false);
                    });
                }
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }
        }

    }
}
