/*
 * Drives the page that lists a user's reports. On each appearance, unless a pushed child page has
 * just returned, it loads the categories and the cached-then-fresh reports, verifies the waste
 * card, and sets the flags that show or hide the messages and the create button. Reports arrive
 * through an Akavache GetAndFetchLatest subscription, so SortedReports, NumberOfReports and the
 * no-reports hint can change after the calling method has already returned. The openingPage field
 * keeps the navigation commands from pushing twice. The static SkipUpdateDataOnViewAppear is set
 * before navigating away, so coming back does not reload. CheckValidityAsync and the report
 * subscriber both write HasWasteCardNrAndNoReportsMessage, and whichever runs last decides it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Akavache;
using FormsToolkit;
using Plugin.Connectivity;
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Models;
using Torrito.Mobile.Afvalapp.Resx;
using Xamarin.Forms;
using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;

namespace Torrito.Mobile.Afvalapp
{
    /// <summary>
    /// ***Beware of the dragons***
    ///
    /// This class is quite complex, mostly caused by the MVVM way of how we load data
    /// </summary>
    public class ReportOverviewPageModel : BasePageModel
    {
        /// <summary>
        /// Static, so every instance shares it. It is set before pushing the detail or category
        /// page, or after a failed category fetch. The next ViewIsAppearing consumes it by
        /// resetting it to false and then skips its reload once.
        /// </summary>
        public static bool SkipUpdateDataOnViewAppear;

        /// <summary>
        /// Starts as an empty collection, so bindings and Count reads see an empty list instead of
        /// null before the first load.
        /// </summary>
        private ObservableCollection<UserReport> sortedReports = new ObservableCollection<UserReport>();

        /// <summary>
        /// Categories handed to ReportCategoryPageModel. They come from
        /// App.ReportData.AllowedCategories, from the regional API or from ReportCategoryHelper.
        /// Every reader checks for null as well as empty.
        /// </summary>
        private List<UserReportCategory> availableCategories = new List<UserReportCategory>();


        /// <summary>
        /// Cached, so the settings command keeps one instance; the other command properties build a
        /// new Command on every get.
        /// </summary>
        private ICommand openSettingsCommand;

        /// <summary>
        /// True while a navigation push is awaited. The commands' CanExecute delegates and the open
        /// methods both read it, so a second tap during a push does nothing.
        /// </summary>
        private bool openingPage;

        /// <summary>
        /// Starts in a loading, no-data state with every message flag and the create button off, so
        /// nothing is clickable until the first load and the card check have run.
        /// </summary>
        public ReportOverviewPageModel()
        {
            //At first load set to false to not allow users to click on the button.
            IsLoading = true;

            HasWasteCardNr = false;
            HasWasteCardNrAndNoReportsMessage = false;
            HasInvalidWasteCardMessage = false;

            CreateUserReportEnabled = false;

            //To reset the UI
            HasData = false;

            // When the allow-reports setting changes elsewhere, bindings re-read
            // CreateUserReportEnabled without its value being changed here.
            MessagingService.Current.Subscribe(MessageKeys.AllowReportingChanged, (arg) =>
            {
                RaisePropertyChanged(nameof(CreateUserReportEnabled));
            });

            // The refresh command's CanExecute reads IsLoading, so the page re-reads the command
            // whenever IsLoading changes.
            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(IsLoading))
                {
                    RaisePropertyChanged(nameof(RefreshCommand));
                }
            };
        }

        #region Properties

        /// <summary>
        /// Builds a new Command on each get. The argument is the tapped item and is passed
        /// unchanged to ReportDetailPageModel.
        /// </summary>
        public ICommand ItemSelectedCommand
        {
            get
            {
                return new Command(
                    async arg => await OpenDetailPage(arg),
                    arg => !openingPage);
            }
        }

        public ICommand OpenNewReportCommand
        {
            get
            {
                return new Command(
                    async arg => await OpenCategoryPage(),
                    arg => !openingPage);
            }
        }

        /// <summary>
        /// Loads only the reports and skips the categories. It shows no loading HUD but turns on
        /// the pull-to-refresh indicator, and it is disabled while IsLoading is true.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new Command(
                    async arg => await GetAndRefreshData(false, true, true),
                    arg => !IsLoading);
            }
        }

        public ICommand OpenSettingsCommand
        {
            get
            {
                return openSettingsCommand ?? (openSettingsCommand = new Command(
                    async arg => await OpenSettings(),
                    arg => !openingPage));
            }
        }


        private bool createUserReportEnabled;

        /// <summary>
        /// Turned on only by a successful card verification, and turned off when verification
        /// returns null or throws.
        /// </summary>
        public bool CreateUserReportEnabled
        {
            get
            {
                return createUserReportEnabled;
            }
            set
            {
                if (createUserReportEnabled == value)
                {
                    return;
                }
                createUserReportEnabled = value;
                RaisePropertyChanged(nameof(CreateUserReportEnabled));
            }
        }

        private bool hasWasteCardNr;

        public bool HasWasteCardNr
        {
            get
            {
                return hasWasteCardNr;
            }
            set
            {
                if (hasWasteCardNr == value)
                {
                    return;
                }
                hasWasteCardNr = value;
                RaisePropertyChanged(nameof(HasWasteCardNr));
            }
        }

        /// <summary>
        /// Set true when verification returns null or throws, and false after a successful
        /// verification.
        /// </summary>
        bool hasInvalidWasteCardMessage;

        public bool HasInvalidWasteCardMessage
        {
            get
            {
                return hasInvalidWasteCardMessage;
            }
            private set
            {
                if (hasInvalidWasteCardMessage == value)
                {
                    return;
                }

                hasInvalidWasteCardMessage = value;
                RaisePropertyChanged(nameof(HasInvalidWasteCardMessage));
            }
        }

        private bool hasWasteCardNrAndNoReportsMessage;

        /// <summary>
        /// True only when the card is verified and the loaded list is empty. Both
        /// CheckValidityAsync and the report subscriber recompute it.
        /// </summary>
        public bool HasWasteCardNrAndNoReportsMessage
        {
            get
            {
                return hasWasteCardNrAndNoReportsMessage;
            }
            private set
            {
                if (hasWasteCardNrAndNoReportsMessage == value)
                {
                    return;
                }
                hasWasteCardNrAndNoReportsMessage = value;
                RaisePropertyChanged(nameof(HasWasteCardNrAndNoReportsMessage));
            }
        }

        private int numberOfReports;

        public int NumberOfReports
        {
            get
            {
                return numberOfReports;
            }
            private set
            {
                if (numberOfReports == value)
                {
                    return;
                }
                numberOfReports = value;
                RaisePropertyChanged(nameof(NumberOfReports));
            }
        }

        /// <summary>
        /// The whole collection is replaced by a new sorted one rather than edited in place.
        /// ObservableCollection does not override Equals, so the check skips only when the same
        /// instance is assigned again.
        /// </summary>
        public ObservableCollection<UserReport> SortedReports
        {
            get
            {
                return sortedReports;
            }
            private set
            {
                if (Equals(sortedReports, value))
                {
                    return;
                }
                sortedReports = value;
                RaisePropertyChanged(nameof(SortedReports));
            }
        }

        private string wasteTypesText;
        public string WasteTypesText
        {
            get { return wasteTypesText; }
            private set
            {
                // Ordinal comparison, so only an exactly identical string skips the change
                // notification.
                if (string.Equals(wasteTypesText, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                wasteTypesText = value;
                RaisePropertyChanged(nameof(WasteTypesText));
            }
        }
        #endregion

        #region Click methods, such as 'buttons'

        /// <summary>
        /// Open the page in which the user can create a new report
        /// </summary>
        private async Task OpenCategoryPage()
        {
            // Categories are looked for in order: the field, then the app's AllowedCategories,
            // then ReportCategoryHelper. The failure alert appears only when all three give
            // nothing.
            if (openingPage)
            {
                return;
            }

            if (availableCategories == null || availableCategories.Count == 0)
            {
                if (App.ReportData.AllowedCategories != null && App.ReportData.AllowedCategories.Count > 0)
                {
                    availableCategories = App.ReportData.AllowedCategories.ToList();
                }
            }

            // Without categories they are fetched, and the failure alert shows when none come.
            if (availableCategories == null || availableCategories.Count == 0)
            {
                availableCategories = await ReportCategoryHelper.GetReportCategoriesAsync();

                if (availableCategories == null || availableCategories.Count == 0)
                {
                    // Set even though no page is pushed, so the next ViewIsAppearing skips its
                    // reload once.
                    SkipUpdateDataOnViewAppear = true;
                    await HandleFetchingFailed();
                    return;
                }
            }

            ResetCategoriesAsNotSelected();

            openingPage = true;
            ResetWasteReportCategories();
            // Set before the push, so returning from the category page keeps the current list
            // instead of reloading it.
            SkipUpdateDataOnViewAppear = true;
            await CoreMethods.PushPageModel<ReportCategoryPageModel>(availableCategories);

            openingPage = false;
        }

        /// <summary>
        /// Reset the available categories as 'not selected'.
        /// This is needed to set for example the report subscription to false.
        /// Categories are marked as 'selected' on the detail page.
        /// If categories were used on multiple detail pages, then the subscribe would not change.
        /// </summary>
        private void ResetCategoriesAsNotSelected()
        {
            if (availableCategories == null)
            {
                return;
            }

            foreach (var item in availableCategories)
            {
                item.IsSelected = false;
            }
        }

        /// <summary>
        /// Unlike the other open methods, it does not set SkipUpdateDataOnViewAppear. Returning
        /// from settings therefore reloads everything and reads the settings again.
        /// </summary>
        private async Task OpenSettings()
        {
            if (openingPage)
            {
                return;
            }

            openingPage = true;
            await CoreMethods.PushPageModel<SettingsPageModel>();
            openingPage = false;
        }

        private async Task OpenDetailPage(object selectedReport)
        {
            if (openingPage)
            {
                return;
            }

            // Set before the push, so returning from the detail page keeps the current list
            // instead of reloading it.
            SkipUpdateDataOnViewAppear = true;

            openingPage = true;
            await CoreMethods.PushPageModel<ReportDetailPageModel>(selectedReport);
            openingPage = false;
        }

        #endregion

        #region Fetch data
        /// <summary>
        /// showLoadingHud shows the modal spinner on the main thread, onlyLoadReports skips the
        /// categories, and isFromPullToRefresh drives IsRefreshing. For example, ViewIsAppearing
        /// calls it with (true), which shows the HUD and loads categories and reports, while
        /// RefreshCommand passes (false, true, true), which loads only reports with the refresh
        /// indicator.
        /// </summary>
        private async Task GetAndRefreshData(bool showLoadingHud = false, bool onlyLoadReports = false, bool isFromPullToRefresh = false)
        {
            IsLoading = true;

            //The reports page is disabled
            if (!Settings.AllowReports)
            {
                // With reports disabled, only IsLoading is reset: no HUD or refresh indicator was
                // started, and no lists change.
                IsLoading = false;
                return;
            }

            if (isFromPullToRefresh)
            {
                IsRefreshing = true;
            }

            if (showLoadingHud)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.ShowLoading(AppResources.LoadingText);
                });
            }

            // Categories are fetched again on each full load, and WasteTypesText is the single
            // string the helper builds from them. The extra RaisePropertyChanged notifies even
            // when the text is unchanged and the setter has returned early.
            if (!onlyLoadReports)
            {
                availableCategories = await GetRemoteWasteReportCategoriesAsync();
                WasteTypesText = ReportCategoryHelper.ToConcatenatedString(availableCategories);
                RaisePropertyChanged(nameof(WasteTypesText));
            }

            // GetAndFetchLatest can call this subscriber twice, first with the cached "userreport"
            // list and again with the fetched one, which it also writes to the cache. The method
            // returns before either call, so callers cannot rely on SortedReports being updated
            // yet.
            // Offline, nothing is fetched while reports are cached, so the cached list stays.
            BlobCache.LocalMachine.GetAndFetchLatest("userreport",
                    GetRemoteUserReportsAsync,
                    offset => CrossConnectivity.Current.IsConnected,
                    null)
                .Subscribe(async reports =>
                {
                    // A null list shows the failure alert, but execution continues. SortReports
                    // then turns null into an empty collection, so the page shows no data.
                    if (reports == null)
                    {
                        await HandleFetchingFailed();
                    }

                    // The property updates run through Device.BeginInvokeOnMainThread, so bound
                    // values change on the UI thread wherever the subscriber was called.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        SortedReports = SortReports(reports);
                        // The no-reports hint follows the list just loaded, also when it lands
                        // after CheckValidityAsync.
                        NumberOfReports = SortedReports.Count;
                        HasWasteCardNrAndNoReportsMessage = HasWasteCardNr && NumberOfReports == 0;

                        // Both indicators are cleared only here, so they end when the reports
                        // arrive rather than when GetAndRefreshData returns.
                        if (isFromPullToRefresh)
                        {
                            IsRefreshing = false;
                        }

                        if (showLoadingHud)
                        {
                            UserDialogs.Instance.HideLoading();
                        }

                        //Show result
                        IsLoading = false;

                        // HasData follows the sorted list, so an empty or failed load shows the
                        // empty state.
                        HasData = SortedReports.Any();
                    });
                });

        }

        /// <summary>
        /// Fetch function for the cache. Offline or on any exception it returns a copy of the list
        /// on screen, and a null from the API becomes an empty list. Because the cache stores
        /// whatever comes back, a failed fetch keeps the previous reports rather than clearing
        /// them.
        /// </summary>
        public async Task<List<UserReport>> GetRemoteUserReportsAsync()
        {
            try
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    // While offline (only fetched when nothing is cached), the reports currently
                    // shown are returned, because GetAndFetchLatest stores whatever comes back.
                    return SortedReports?.ToList();
                }

                ShowNetworkActivityIndicator();

                RegionalApi regionalApi = new RegionalApi();
                return await regionalApi.GetUserReports(Settings.ObjectCode, Settings.SubjectCode,
                              Settings.ShowReportHistoryFromYear, App.Language) ?? new List<UserReport>();
            }
            catch (System.Exception)
            {
                return SortedReports?.ToList();
            }
            finally
            {
                // Runs on every path, including the offline return where the indicator was never
                // shown.
                HideNetworkActivityIndicator();
            }
        }

        /// <summary>
        /// Bound to pull-to-refresh. It is set true before loading and back to false inside the
        /// report subscriber.
        /// </summary>
        public bool IsRefreshing
        {
            get
            {
                return isRefreshing;
            }
            set
            {
                if (isRefreshing == value)
                {
                    return;
                }
                isRefreshing = value;
                RaisePropertyChanged(nameof(IsRefreshing));
            }
        }
        bool isRefreshing;

        #endregion

        #region General methods

        /// <summary>
        /// Sorts the new reports in a new <see cref="ObservableCollection"/>.
        /// Otherwise, the sorting would not be displayed with the linq statement, because of the way how MVVM works.
        /// With an <see cref="ObservableCollection"/> the items are added dynamically, and a <see cref="PropertyChangedEventArgs"/> is fired automatically.
        /// </summary>
        /// <param name="unsortedList"></param>
        /// <returns></returns>
        private ObservableCollection<UserReport> SortReports(List<UserReport> unsortedList)
        {
            // Null or empty input gives a new empty collection, never null, so callers can read
            // Count directly.
            if (unsortedList == null || unsortedList.Count == 0)
            {
                return new ObservableCollection<UserReport>();
            }
           
            // Newest first by DateCreated; for example, reports created on days 1, 3 and 2 come
            // out as 3, 2, 1.
            return new ObservableCollection<UserReport>(
                unsortedList.OrderByDescending(x => x.DateCreated).ToList());
        }

        protected async override void ViewIsAppearing(object sender, System.EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // The flag is consumed here. The reload is skipped once, and the next appearance loads
            // normally.
            if (SkipUpdateDataOnViewAppear)
            {
                SkipUpdateDataOnViewAppear = false;
                return;
            }

            // The app's allowed categories are copied into the field up front, so OpenCategoryPage
            // can use them without a fetch.
            if (Settings.AllowReports && App.ReportData.AllowedCategories != null && App.ReportData.AllowedCategories.Any())
            {
                availableCategories = App.ReportData.AllowedCategories.ToList();
            }

            // GetAndRefreshData returns before the report subscriber runs. CheckValidityAsync may
            // therefore see the previous NumberOfReports, and the subscriber sets the hint again
            // when the reports land.
            await GetAndRefreshData(true);
            await CheckValidityAsync();

            // Reads the list as it stands at this moment, possibly before fresh reports arrive.
            // The analytics count reflects that moment, and the subscriber later overwrites
            // NumberOfReports.
            NumberOfReports = SortedReports == null ? 0 : SortedReports.Count;

            Analytics.TrackEvent(LogKeys.ReportOverviewOpened,
                new System.Collections.Generic.Dictionary<string, string>
                    {{ "AmountOfItems", NumberOfReports.ToString() }
                   , {"RegionKey", Settings.RegionKey}});
        }

        /// <summary>
        /// Prefers the app's allowed categories when reports are enabled, and otherwise asks the
        /// regional API by city and language. Any exception gives an empty list, which
        /// OpenCategoryPage treats as no categories and fetches again through the helper.
        /// </summary>
        private async Task<List<UserReportCategory>> GetRemoteWasteReportCategoriesAsync()
        {
            try
            {
                ShowNetworkActivityIndicator();
                if (Settings.AllowReports && App.ReportData.AllowedCategories != null && App.ReportData.AllowedCategories.Any())
                {
                    return App.ReportData.AllowedCategories.ToList();
                }
                RegionalApi regionalApi = new RegionalApi();
                return await regionalApi.GetUserReportCategories(Settings.CityId, App.Language);
            }
            catch (System.Exception)
            {
                return new List<UserReportCategory>();
            }
            finally
            {
                HideNetworkActivityIndicator();
            }
        }

        /// <summary>
        /// Shows a single alert with an OK button. The caller awaits it before continuing.
        /// </summary>
        private async Task HandleFetchingFailed()
        {
            await UserDialogs.Instance.AlertAsync(AppResources.CouldntLoad, AppResources.ErrorOccurredTitle, AppResources.Ok);
        }

        /// <summary>
        /// Clears IsSelected on every available category, and does nothing when the list is null.
        /// </summary>
        private void ResetWasteReportCategories()
        {
            if (availableCategories == null)
            {
                return;
            }
            foreach (var item in availableCategories)
            {
                item.IsSelected = false;
            }
        }

        /// <summary>
        /// Verifies that the waste card number of the user exists in the waste information system
        /// </summary>
        /// <returns></returns>
        public async Task CheckValidityAsync()
        {
            // Offline, nothing is changed, so the flags keep their previous values: all false
            // after construction, which leaves the create button disabled.
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    ShowNetworkActivityIndicator();
                    NsiApi nsiApi = new NsiApi();

                    // The Civilian is built from the stored address and card number. The house
                    // number is converted to an int, and a conversion failure throws into the
                    // catch below, marking the card invalid.
                    var civilian = new Civilian
                    {
                        Zipcode = Settings.Zipcode,
                        HouseNumber = System.Convert.ToInt32(Settings.HouseNr),
                        LoginName = Settings.WasteCardNr,
                        HouseNumberAddition = Settings.HouseNrAddition
                    };

                    var verifiedCivilian = await nsiApi.VerifyCivilian(civilian);
                    // A null result means the card was not recognised. The page then shows the
                    // invalid-card message and hides the no-reports hint and the create button.
                    if (verifiedCivilian == null)
                    {
                        HasWasteCardNr = false;
                        HasWasteCardNrAndNoReportsMessage = false;
                        HasInvalidWasteCardMessage = true;

                        CreateUserReportEnabled = false;
                        return;
                    }

                    HasWasteCardNr = true;
                    HasInvalidWasteCardMessage = false;

                    CreateUserReportEnabled = true;

                    // NumberOfReports is set where the reports load; when they load after this
                    // check, the hint is set again there.
                    HasWasteCardNrAndNoReportsMessage = (NumberOfReports == 0);
                }
            }
            catch (System.Exception)
            {
                // Any exception, whether from the network or from the conversion, is treated as an
                // invalid card. IsLoading is also cleared so the refresh command becomes usable
                // again.
                HasWasteCardNr = false;
                HasInvalidWasteCardMessage = true;
                CreateUserReportEnabled = false;
                IsLoading = false;
                return;
            }
            finally
            {
                // Hides the indicator on every path, including offline, where it was never shown.
                HideNetworkActivityIndicator();
            }
        }
        #endregion
    }
}
