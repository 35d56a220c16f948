/*
 * Drives the dashboard screen: it shows the user's address, the next pickups per waste type, the
 * newest news item and recent user reports, and it opens detail pages. Calendar and news go
 * through an Akavache cache, which first emits the stored copy and then fetches from the APIs when
 * online and stale. Reports and report categories come straight from the regional API. Each load
 * sets a loading flag, and its results are applied on the main thread, where the paired Has and
 * IsLoading flags feed the derived Show properties the view binds to. ViewIsAppearing starts the
 * loads on every appearance, while subscriptions made in the constructor and on the first
 * appearance reload parts when settings change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using MvvmHelpers;
using Refit;
using Xamarin.Forms;
using Plugin.Connectivity;
using Torrito.Mobile.Afvalapp.Models;
using Newtonsoft.Json;
using Akavache;
using FormsToolkit;
using Torrito.Mobile.Afvalapp.Interfaces;

namespace Torrito.Mobile.Afvalapp
{
	/// <summary>
	/// Page model of the dashboard; state lives in backing fields, and every setter returns early
	/// on an equal value, so a change event fires only on a real change.
	/// </summary>
	public class DashboardPageModel : BasePageModel
	{
		public string StreetHouseNumber
		{
			get { return _streetHouseNumber; }
			set
			{
				if (string.Equals(_streetHouseNumber, value, StringComparison.Ordinal))
					return;
				_streetHouseNumber = value;
				RaisePropertyChanged(nameof(StreetHouseNumber));
			}
		}

		public string ZipcodeCity
		{
			get { return _zipcodeCity; }
			set
			{
				if (string.Equals(_zipcodeCity, value, StringComparison.Ordinal))
					return;
				_zipcodeCity = value;
				RaisePropertyChanged(nameof(ZipcodeCity));
			}
		}

		public string NewsTitle
		{
			get { return _newsTitle; }
			set
			{
				if (string.Equals(_newsTitle, value, StringComparison.Ordinal))
					return;
				_newsTitle = value;
				RaisePropertyChanged(nameof(NewsTitle));
			}
		}

		public string NewsContent
		{
			get { return _newsContent; }
			set
			{
				if (string.Equals(_newsContent, value, StringComparison.Ordinal))
					return;
				_newsContent = value;
				RaisePropertyChanged(nameof(NewsContent));
			}
		}

		/// <summary>
		/// Also raises the three news Show flags, since each is computed from this value and
		/// IsNewsLoading; with HasNewsData true and IsNewsLoading false, ShowNews is true and
		/// ShowNewsNoData is false.
		/// </summary>
		public bool HasNewsData
		{
			get { return _hasNewsData; }
			set
			{
				if (_hasNewsData == value)
					return;
				_hasNewsData = value;
				RaisePropertyChanged(nameof(ShowNews));
				RaisePropertyChanged(nameof(ShowNewsNoData));
				RaisePropertyChanged(nameof(ShowNewsLoading));
				RaisePropertyChanged(nameof(HasNewsData));
			}
		}

		public bool IsNewsLoading
		{
			get { return _isNewsLoading; }
			set
			{
				if (_isNewsLoading == value)
					return;
				_isNewsLoading = value;
				RaisePropertyChanged(nameof(ShowNews));
				RaisePropertyChanged(nameof(ShowNewsNoData));
				RaisePropertyChanged(nameof(ShowNewsLoading));
				RaisePropertyChanged(nameof(IsNewsLoading));
			}
		}

		/// <summary>
		/// Exactly one of the three news flags is true at a time: loading wins, and otherwise
		/// either the news or the no-data text shows, depending on HasNewsData.
		/// </summary>
		public bool ShowNews
		{
			get { return HasNewsData && !IsNewsLoading; }
		}

		public bool ShowNewsNoData
		{
			get { return !HasNewsData && !IsNewsLoading; }
		}

		public bool ShowNewsLoading
		{
			get { return IsNewsLoading; }
		}

		/// <summary>
		/// Raises every calendar Show flag, including ShowCalendarOrReports, which combines
		/// ShowCalendar with ShowReports.
		/// </summary>
		public bool HasCalendarData
		{
			get { return _hasCalendarData; }
			set
			{
				if (_hasCalendarData == value)
					return;
				_hasCalendarData = value;
				RaisePropertyChanged(nameof(ShowCalendar));
				RaisePropertyChanged(nameof(ShowCalendarOrReports));
				RaisePropertyChanged(nameof(ShowCalendarNoData));
				RaisePropertyChanged(nameof(ShowCalendarLoading));
				RaisePropertyChanged(nameof(HasCalendarData));
			}
		}

		public bool IsCalendarLoading
		{
			get { return _isCalendarLoading; }
			set
			{
				if (_isCalendarLoading == value)
					return;
				_isCalendarLoading = value;
				RaisePropertyChanged(nameof(ShowCalendar));
				RaisePropertyChanged(nameof(ShowCalendarOrReports));
				RaisePropertyChanged(nameof(ShowCalendarNoData));
				RaisePropertyChanged(nameof(ShowCalendarLoading));
				RaisePropertyChanged(nameof(IsCalendarLoading));
			}
		}

		public bool ShowCalendar
		{
			get { return HasCalendarData && !IsCalendarLoading; }
		}

		/// <summary>
		/// Unlike the news case, the no-data text also needs the calendar setting to be on, so with
		/// the calendar turned off the no-data text stays hidden.
		/// </summary>
		public bool ShowCalendarNoData
		{
			get { return !HasCalendarData && !IsCalendarLoading && Helpers.Settings.AllowCalendar; }
		}

		public bool ShowCalendarLoading
		{
			get { return IsCalendarLoading; }
		}

		public bool ShowCalendarOrReports
		{
			get { return ShowCalendar || ShowReports; }
		}

		public ObservableRangeCollection<WasteCalendar> CalendarItems
		{
			get { return _calendarItems; }
			set
			{
				if (Equals(_calendarItems, value))
					return;
				_calendarItems = value;
				RaisePropertyChanged(nameof(CalendarItems));
			}
		}

		/// <summary>
		/// GetRecentReports replaces this collection as a whole rather than changing it in place,
		/// so this setter is what refreshes HasReports and the report row height binding.
		/// </summary>
		public ObservableRangeCollection<UserReport> ReportItems
		{
			get { return _reportItems; }
			set
			{
				if (Equals(_reportItems, value))
					return;
				_reportItems = value;
				RaisePropertyChanged(nameof(RowHeightReportList));
				RaisePropertyChanged(nameof(HasReports));
				RaisePropertyChanged(nameof(ReportItems));
			}
		}

		/// <summary>
		/// Raises WasteTypesText so the category text binding is read again when reporting is
		/// switched on or off.
		/// </summary>
		public bool ShowReports
		{
			get { return _showReports; }
			set
			{
				if (_showReports == value)
					return;
				_showReports = value;
				RaisePropertyChanged(nameof(WasteTypesText));
				RaisePropertyChanged(nameof(ShowCalendarOrReports));
				RaisePropertyChanged(nameof(ShowReports));
			}
		}

		public string WasteTypesText
		{
			get { return _wasteTypesText; }
			set
			{
				if (string.Equals(_wasteTypesText, value, StringComparison.Ordinal))
					return;
				_wasteTypesText = value;
				RaisePropertyChanged(nameof(WasteTypesText));
			}
		}

		/// <summary>
		/// Row heights scale a fixed base height by the user's font size; see CalculateRowHeight.
		/// </summary>
		public double RowHeightReportList { get { return CalculateRowHeight(75); } }

		public double RowHeightWasteCalendarList { get { return CalculateRowHeight(50); } }

		public bool HasReports
		{
			get { return ReportItems != null && ReportItems.Any(); }
		}

		/// <summary>
		/// The command is created on first read and reused afterwards; its can-execute test reads
		/// openingPage, which each Open method sets while its page push is awaited.
		/// </summary>
		public ICommand OpenSettingsCommand
		{
			get
			{
				return openSettingsCommand ?? (openSettingsCommand = new Command(async arg => await OpenSettings(), arg => !openingPage));
			}
		}

		public ICommand OpenCalendarCommand
		{
			get
			{
				return openCalendarCommand ?? (openCalendarCommand = new Command(async arg => await OpenCalendar(), arg => !openingPage));
			}
		}

		public ICommand OpenNewsCommand
		{
			get
			{
				return openNewsCommand ?? (openNewsCommand = new Command(async arg => await OpenNews(), arg => !openingPage));
			}
		}

		public ICommand OpenNewsItemCommand
		{
			get
			{
				return openNewsItemCommand ?? (openNewsItemCommand = new Command(async arg => await OpenNewsItem(), arg => !openingPage));
			}
		}

		public ICommand OpenReportsCommand
		{
			get
			{
				return openReportsCommand ?? (openReportsCommand = new Command(async arg => await OpenReports(), arg => !openingPage));
			}
		}

		public ICommand OpenReportDetailCommand
		{
			get
			{
				// Passes the command parameter, the tapped report, on to the detail page.
				return openReportDetailCommand ?? (openReportDetailCommand = new Command(async arg => await OpenReportDetail(arg), arg => !openingPage));
			}
		}

		/// <summary>
		/// True while an Open method awaits a page push.
		/// </summary>
		bool openingPage;
		/// <summary>
		/// Date only, read on each use, so past pickups drop off after midnight too.
		/// </summary>
		DateTime today { get { return new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day); } }
		News newsItem;


		ICommand openSettingsCommand;
		ICommand openCalendarCommand;
		ICommand openNewsCommand;
		ICommand openNewsItemCommand;
		ICommand openReportsCommand;
		ICommand openReportDetailCommand;

		/// <summary>
		/// Guards the one-time reporting check in ViewIsAppearing.
		/// </summary>
		bool didCheckHasReports;
		bool didSubscribePersonalInformation;
		/// <summary>
		/// Makes the first appearance load the calendar with force set, bypassing the cache age
		/// test.
		/// </summary>
		bool _firstLoad = true;

		string _streetHouseNumber;
		string _zipcodeCity;
		string _newsTitle;
		string _newsContent;
		bool _hasNewsData;
		/// <summary>
		/// Both loading flags start as true, so the view shows the loading state rather than the
		/// no-data text before the first result arrives.
		/// </summary>
		bool _isNewsLoading = true;
		bool _hasCalendarData;
		bool _isCalendarLoading = true;
		ObservableRangeCollection<WasteCalendar> _calendarItems = new ObservableRangeCollection<WasteCalendar>();
		ObservableRangeCollection<UserReport> _reportItems = new ObservableRangeCollection<UserReport>();
		bool _showReports;
		string _wasteTypesText;

		public DashboardPageModel()
		{
			IsCalendarLoading = true;
			IsNewsLoading = true;
			HasNewsData = false;
			HasCalendarData = false;
			CalendarItems = new ObservableRangeCollection<WasteCalendar>();

			// When reporting is switched off and categories were loaded, the shown reports are
			// cleared; when it is switched on, they are fetched again.
			MessagingService.Current.Subscribe(MessageKeys.AllowReportingChanged, _ =>
			{
				ShowReports = Helpers.Settings.AllowReports;

				if (App.ReportData?.AllowedCategories != null && !Helpers.Settings.AllowReports)
				{
					ReportItems?.Clear();
				}
				else if (Helpers.Settings.AllowReports)
				{
					GetRecentReports();
				}
			});

			// A region change reloads the calendar without force, so a fetch still depends on
			// connectivity and the 12-hour age test.
			MessagingService.Current.Subscribe(MessageKeys.RegionInformationChanged, _ =>
			{
				if (!Helpers.Settings.AllowCalendar)
				{
					HasCalendarData = false;
					return;
				}

				GetWasteCalendarData();
			});
		}

		public override void ReverseInit(object returnedData)
		{
			base.ReverseInit(returnedData);

			// The returned data must be a boxed bool; true makes the app switch to its main page,
			// and a null would throw on the cast.
			if ((bool)returnedData)
			{
				App.Instance.SwitchToMainPage();
			}
		}

		protected override async void ViewIsAppearing(object sender, EventArgs e)
		{
			base.ViewIsAppearing(sender, e);
			// The calendar is forced on the first appearance or when ForceReload is set; later
			// appearances rely on the cache age test.
			GetWasteCalendarData(_firstLoad || ForceReload);

			_firstLoad = false;
			// News loading runs on a pool thread; GetNewsData itself marshals its UI updates back
			// to the main thread.
			await Task.Factory.StartNew(() =>
			{
				GetNewsData();
			});

			GetPersonalData();
			// Awaited before reports load, so WasteTypesText is already filled in by then if the
			// request succeeds.
			await GetRemoteWasteReportCategoriesAsync();

			// Subscribed on the first appearance only, so one message runs one reload.
			if (!didSubscribePersonalInformation)
			{
				didSubscribePersonalInformation = true;
				MessagingService.Current.Subscribe(MessageKeys.PersonalInformationChanged, _ =>
				{
					Task.Factory.StartNew(() =>
					{
						GetWasteCalendarData();
					});

					Task.Factory.StartNew(() =>
					{
						GetNewsData();
					});

					GetPersonalData();
				});
			}

			if (!didCheckHasReports)
			{
				didCheckHasReports = true;
				App.Instance.CheckIsReportingAllowed();
			}

			// Runs on every appearance, so the recent reports list is fetched again each time the
			// dashboard shows.
			GetRecentReports();
			RaisePropertyChanged(nameof(WasteTypesText));
		}

		async Task GetRemoteWasteReportCategoriesAsync()
		{
			try
			{
				ShowNetworkActivityIndicator();

				// Shows the categories already held in App.ReportData at once, then replaces that
				// text with the remote list; any failure is swallowed, so the earlier text, if
				// any, stays.
				if (Helpers.Settings.AllowReports && App.ReportData.AllowedCategories != null && App.ReportData.AllowedCategories.Any())
				{
					WasteTypesText = Helpers.ReportCategoryHelper.ToConcatenatedString(App.ReportData.AllowedCategories);
				}

				var api = new RegionalApi();
				var result = await api.GetUserReportCategories(Helpers.Settings.CityId, App.Language);
				WasteTypesText = Helpers.ReportCategoryHelper.ToConcatenatedString(result);
				RaisePropertyChanged(nameof(WasteTypesText));
			}
			catch (Exception) { }
			finally
			{
				HideNetworkActivityIndicator();
			}
		}

		public async void GetRecentReports(bool force = false)
		{
			// ShowReports follows the setting on each call; when reporting is off, no request is
			// made and an empty list replaces the items, so HasReports becomes false.
			ShowReports = Helpers.Settings.AllowReports;
			var reports = ShowReports
				? await new RegionalApi().GetRecentUserReports(Helpers.Settings.ObjectCode, Helpers.Settings.SubjectCode, Helpers.Settings.ShowReportHistoryFromYear, App.Language, Constants.MaxShownRecentReportsInHome)
				: new List<UserReport>();
			ReportItems = new ObservableRangeCollection<UserReport>(reports);
		}

		public void GetWasteCalendarData(bool force = false)
		{
			// The flag is set through the main thread because this method can run on a pool
			// thread, called from the settings message handler.
			Device.BeginInvokeOnMainThread(() => IsCalendarLoading = true);

			BlobCache.LocalMachine.GetAndFetchLatest(
				key: "wasteCalendar",
				fetchFunc: GetRemoteWasteCalendarsAsync,
				fetchPredicate: offset => {
					if (!CrossConnectivity.Current.IsConnected)
					{
						return false;
					}

					var age = DateTimeOffset.Now - offset;
					return force || age > TimeSpan.FromHours(12);
				})
				.Subscribe(wasteCalendars => Device.BeginInvokeOnMainThread(() =>
				{
					// The cache emits twice: first the stored copy, then the fetched one when the
					// predicate allows. Both pass through here, so past pickups are dropped each
					// time, comparing against today's date. Bound properties are set on the main
					// thread, as GetWasteCalendarData may run on a background task.
					SetWasteCalendarInfo(wasteCalendars.Where(x => x.PickupDate >= today).ToList());
					IsCalendarLoading = false;
				}),
				// A failed fetch ends the loading state and leaves the shown calendar.
				ex => Device.BeginInvokeOnMainThread(() => IsCalendarLoading = false));
		}

		async Task<List<WasteCalendar>> GetRemoteWasteCalendarsAsync()
		{
			try
			{
				if (!CrossConnectivity.Current.IsConnected)
				{
					// Offline the predicate never fetches while a calendar is cached, so this
					// empty list only fills an empty cache.
					return new List<WasteCalendar>();
				}

				ShowNetworkActivityIndicator();
				var api = new NsiApi();
				return await api.GetWasteCalendars();
			}
			// A failed request is rethrown, so the cache keeps the calendar it has.
			catch (Exception) { throw; }
			finally
			{
				HideNetworkActivityIndicator();
			}
		}

		void GetNewsData(bool force = false)
		{
			Device.BeginInvokeOnMainThread(() => IsNewsLoading = true);

			BlobCache.LocalMachine.GetAndFetchLatest(
				key: "news",
				fetchFunc: GetRemoteNewsAsync,
				fetchPredicate: offset =>
				{
					if (!CrossConnectivity.Current.IsConnected)
					{
						return false;
					}

					var age = DateTimeOffset.Now - offset;
					return force || age > TimeSpan.FromMinutes(1);
				})
				.Subscribe(news =>
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						// Keeps only the item with the latest StartDate; a null list gives a null
						// item, which SetNewsItemData turns into the no-data state.
						newsItem = news?.OrderByDescending(x => x.StartDate).ToList().FirstOrDefault();
						SetNewsItemData();
						IsNewsLoading = false;
						// ShowCalendarOrReports is raised here as well, so its bindings are read
						// again once news has loaded.
						RaisePropertyChanged(nameof(ShowCalendarOrReports));
					});
				},
				// A failed fetch ends the loading state and leaves the shown news item.
				ex => Device.BeginInvokeOnMainThread(() => IsNewsLoading = false));
		}

		async Task<List<News>> GetRemoteNewsAsync()
		{
			try
			{
				if (!CrossConnectivity.Current.IsConnected)
				{
					return new List<News>();
				}

				ShowNetworkActivityIndicator();
				var api = new RegionalApi();
				return await api.GetNews(App.Language);
			}
			// A failed request is rethrown, so the cache keeps the news it has.
			catch (Exception) { throw; }
			finally
			{
				HideNetworkActivityIndicator();
			}
		}

		/// <summary>
		/// Copies the chosen item into the bound title and stripped content; without an item it
		/// clears both and sets HasNewsData to false.
		/// </summary>
		void SetNewsItemData()
		{
			if (newsItem != null)
			{
				NewsTitle = newsItem.Title;
				NewsContent = newsItem.ContentStripped;
				HasNewsData = true;
			}
			else
			{
				HasNewsData = false;
				NewsContent = string.Empty;
				NewsTitle = string.Empty;
			}
		}

		void SetWasteCalendarInfo(List<WasteCalendar> calendarItems)
		{
			// With the calendar setting off, no items are built and the calendar counts as empty,
			// while CalendarItems keeps its previous contents.
			if (!Helpers.Settings.AllowCalendar)
			{
				HasCalendarData = false;
				return;
			}

			// Takes one pickup per waste type, the first of that type in list order, for seven
			// types; items of any other type are dropped, so three general-waste dates and one
			// paper date give two entries.
			List<WasteCalendar> newItems = new List<WasteCalendar>();

			if (calendarItems.Any(x => x.PickupType == WasteCalendarType.GeneralWaste))
			{
				newItems.Add(calendarItems.FirstOrDefault(x => x.PickupType == WasteCalendarType.GeneralWaste));
			}

			if (calendarItems.Any(x => x.PickupType == WasteCalendarType.PruningWaste))
			{
				newItems.Add(calendarItems.FirstOrDefault(x => x.PickupType == WasteCalendarType.PruningWaste));
			}

			if (calendarItems.Any(x => x.PickupType == WasteCalendarType.Plastic))
			{
				newItems.Add(calendarItems.FirstOrDefault(x => x.PickupType == WasteCalendarType.Plastic));
			}

			if (calendarItems.Any(x => x.PickupType == WasteCalendarType.Paper))
			{
				newItems.Add(calendarItems.FirstOrDefault(x => x.PickupType == WasteCalendarType.Paper));
			}

			if (calendarItems.Any(x => x.PickupType == WasteCalendarType.Bio))
			{
				newItems.Add(calendarItems.FirstOrDefault(x => x.PickupType == WasteCalendarType.Bio));
			}

			if (calendarItems.Any(x => x.PickupType == WasteCalendarType.BestBag))
			{
				newItems.Add(calendarItems.FirstOrDefault(x => x.PickupType == WasteCalendarType.BestBag));
			}

			if (calendarItems.Any(x => x.PickupType == WasteCalendarType.Christmas))
			{
				newItems.Add(calendarItems.FirstOrDefault(x => x.PickupType == WasteCalendarType.Christmas));
			}

			// The picked entries are sorted by date and cut to
			// Constants.MaxWasteItemsInCalendarList, so the dashboard lists the soonest types
			// first and never more than that cap.
			newItems = newItems.OrderBy(x => x.PickupDate)
							   .ToList();

			if (newItems.Count > Constants.MaxWasteItemsInCalendarList)
			{
				newItems = newItems.Take((int)Constants.MaxWasteItemsInCalendarList).ToList();
			}

			// The collection is replaced on the main thread; HasCalendarData is then derived from
			// its count, and WasteCalendarReloaded tells listeners that the new list is in place.
			Device.BeginInvokeOnMainThread(() =>
			{
				CalendarItems.ReplaceRange(newItems);
				HasCalendarData = CalendarItems.Count > 0;
				RaisePropertyChanged(nameof(ShowCalendarOrReports));
				RaisePropertyChanged(nameof(RowHeightWasteCalendarList));

				MessagingService.Current.SendMessage(MessageKeys.WasteCalendarReloaded, this);
			});
		}

		/// <summary>
		/// Multiplies the base height by the scale from the platform IFontService; with a factor of
		/// 1.2, a report row of 75 becomes 90.
		/// </summary>
		double CalculateRowHeight(float baseHeight)
		{
			float fontScaleFactor = DependencyService.Get<IFontService>().GetFontSize();
			return baseHeight * fontScaleFactor;
		}

		void GetPersonalData()
		{
			// Joins the stored parts with spaces and upper-cases them; an empty addition leaves a
			// trailing space, so street Main with number 12 gives "MAIN 12 ".
			StreetHouseNumber = $"{Helpers.Settings.Street} {Helpers.Settings.HouseNr} {Helpers.Settings.HouseNrAddition}".ToUpper();
			ZipcodeCity = $"{Helpers.Settings.Zipcode} {Helpers.Settings.City}".ToUpper();
		}

		async Task OpenSettings()
		{
			// openingPage stays true until the push completes, and the command can-execute tests
			// read it.
			openingPage = true;
			await CoreMethods.PushPageModel<SettingsPageModel>();
			openingPage = false;
		}

		async Task OpenCalendar()
		{
			openingPage = true;
			await CoreMethods.PushPageModel<WasteCalendarPageModel>();
			openingPage = false;
		}

		async Task OpenNews()
		{
			openingPage = true;
			await CoreMethods.PushPageModel<NewsPageModel>();
			openingPage = false;
		}

		async Task OpenNewsItem()
		{
			openingPage = true;
			// Passes the news item chosen by GetNewsData, which is still null before news has
			// loaded.
			await CoreMethods.PushPageModel<NewsDetailPageModel>(newsItem);
			openingPage = false;
		}

		async Task OpenReports()
		{
			openingPage = true;
			// Passes true as the init data for the overview page.
			await CoreMethods.PushPageModel<ReportOverviewPageModel>(true);
			openingPage = false;
		}

		async Task OpenReportDetail(object report)
		{
			openingPage = true;
			await CoreMethods.PushPageModel<ReportDetailPageModel>(report);
			openingPage = false;
		}
	}
}
