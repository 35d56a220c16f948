/*
 * Backs the alarm settings page. It loads the alarm flag, hour and day type from Settings, and
 * lets the user change them on picker pages. Values the pickers return come back through
 * ReverseInit and are written straight to Settings. Save then reads every alarm field from
 * Settings and sends it to the notifications API. SetVisibility picks the page state from
 * connectivity, the native push permission and the registration flags in Settings; it runs on
 * appearing, after reregistering, and on each push-settings message while the page is shown. On
 * Android the constructor also prepares the hibernation settings command and its text.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using FormsToolkit;
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Interfaces;
using Torrito.Mobile.Afvalapp.Models;
using System.Linq;
using Microsoft.AppCenter.Analytics;
using Torrito.Mobile.Afvalapp.Resx;
using Xamarin.Essentials;
using Xamarin.Forms;
using Command = Xamarin.Forms.Command;

namespace Torrito.Mobile.Afvalapp
{
    public class AlarmPageModel : BasePageModel
    {
        /// <summary>
        /// Set while a picker page push is being awaited. All three Open* methods return early
        /// while it is true, so a repeated tap during that await is ignored instead of stacking a
        /// second picker.
        /// </summary>
        private bool openingPage;
        /// <summary>
        /// Starts as true, so the page shows its setting-up state until the first SetVisibility
        /// call decides otherwise.
        /// </summary>
        private bool isSettingUp = true;
        private bool alarmEnabled;
        /// <summary>
        /// Resolved from the DependencyService in the constructor. ReregisterForPush and
        /// OpenSettings treat null as having no push service.
        /// </summary>
        private IPushNotifications push;
        private bool isEditable;
        private bool isPushEnabled;
        private bool isRegistrationError;
        private bool showAppHibernationWarning;
        private List<WasteCalendarType> wasteCalendarTypes;
        /// <summary>
        /// The alarm hour. TimeDescription formats it as a two-digit hour followed by ":00".
        /// </summary>
        private int time;
        private DayType dayType;
        /// <summary>
        /// Cleared and refilled by ValidateSettings on each save. Save joins its messages with
        /// newlines into one error alert.
        /// </summary>
        public List<string> BrokenRules;
        private ICommand saveCommand;
        private ICommand pickWasteTypeCommand;
        private ICommand pickDayTypeCommand;
        private ICommand pickTimeCommand;
        private ICommand goToSettingsCommand;
        private ICommand reregisterCommand;
        private ICommand openHibernationSettingsCommand;
        private string hibernationOpenSettingsDescription;

        public bool IsSettingUp
        {
            get { return isSettingUp; }
            set
            {
                if (isSettingUp == value) return;
                isSettingUp = value;
                RaisePropertyChanged(nameof(IsSettingUp));
            }
        }

        public bool IsEditable
        {
            get { return isEditable; }
            set
            {
                if (isEditable == value) return;
                isEditable = value;
                RaisePropertyChanged(nameof(IsEditable));
            }
        }

        public bool IsPushEnabled
        {
            get { return isPushEnabled; }
            set
            {
                if (isPushEnabled == value) return;
                isPushEnabled = value;
                RaisePropertyChanged(nameof(IsPushEnabled));
            }
        }

        public bool IsRegistrationError
        {
            get { return isRegistrationError; }
            set
            {
                if (isRegistrationError == value) return;
                isRegistrationError = value;
                RaisePropertyChanged(nameof(IsRegistrationError));
            }
        }

        public bool ShowAppHibernationWarning
        {
            get { return showAppHibernationWarning; }
            set
            {
                if (showAppHibernationWarning == value) return;
                showAppHibernationWarning = value;
                RaisePropertyChanged(nameof(ShowAppHibernationWarning));
            }
        }

        

        /// <summary>
        /// Unlike Time and DayType, this setter also writes through to Settings. Toggling the
        /// switch therefore persists at once, and Save later reads the value back from Settings.
        /// Nothing is written when the value is unchanged.
        /// </summary>
        public bool AlarmEnabled
        {
            get { return alarmEnabled; }
            set
            {
                if (alarmEnabled == value) return;
                alarmEnabled = value;
                RaisePropertyChanged(nameof(AlarmEnabled));
                Settings.AlarmEnabled = value;
            }
        }

        public List<WasteCalendarType> WasteCalendarTypes
        {
            get { return wasteCalendarTypes; }
            set
            {
                // Equals on two lists compares references, so assigning the freshly built list
                // from SetWasteCalendarTypes raises the events even when the contents are the
                // same. WasteTypeDescription is raised too, so its text (read from Settings) is
                // refreshed on each reload.
                if (Equals(wasteCalendarTypes, value)) return;
                wasteCalendarTypes = value;
                RaisePropertyChanged(nameof(WasteTypeDescription));
                RaisePropertyChanged(nameof(WasteCalendarTypes));
            }
        }

        /// <summary>
        /// Also raises TimeDescription, because that text is derived from this value. Persisting
        /// the hour is left to ReverseInit.
        /// </summary>
        public int Time
        {
            get { return time; }
            set
            {
                if (time == value) return;
                time = value;
                RaisePropertyChanged(nameof(TimeDescription));
                RaisePropertyChanged(nameof(Time));
            }
        }

        public DayType DayType
        {
            get { return dayType; }
            set
            {
                // Also raises DayTypeDescription, because that text depends on this value.
                // Persisting the day type is left to ReverseInit.
                if (dayType == value) return;
                dayType = value;
                RaisePropertyChanged(nameof(DayTypeDescription));
                RaisePropertyChanged(nameof(DayType));
            }
        }

        public string WasteTypeDescription
        {
            get { return CreateWasteTypeDescription(); }
        }

        public string TimeDescription
        {
            // For example, 7 gives "07:00" and 18 gives "18:00".
            get { return $"{Time.ToString().PadLeft(2, '0')}:00"; }
        }

        public string DayTypeDescription
        {
            get
            {
                // Only SameDay and DayBefore have their own texts. Every other value, including
                // any int cast from Settings that matches no member, shows the two-days-ahead
                // text.
                switch (DayType)
                {
                    case DayType.SameDay:
                        return AppResources.DayTypeSameDay;
                    case DayType.DayBefore:
                        return AppResources.DayType1DayAhead;
                    default:
                        return AppResources.DayType2DaysAhead;
                }
            }
        }

        public ICommand SaveCommand
        {
            get { return saveCommand; }
            set
            {
                if (Equals(saveCommand, value)) return;
                saveCommand = value;
                RaisePropertyChanged(nameof(SaveCommand));
            }
        }

        public ICommand PickWasteTypeCommand
        {
            get { return pickWasteTypeCommand; }
            protected set
            {
                if (Equals(pickWasteTypeCommand, value)) return;
                pickWasteTypeCommand = value;
                RaisePropertyChanged(nameof(PickWasteTypeCommand));
            }
        }

        public ICommand PickDayTypeCommand
        {
            get { return pickDayTypeCommand; }
            protected set
            {
                if (Equals(pickDayTypeCommand, value)) return;
                pickDayTypeCommand = value;
                RaisePropertyChanged(nameof(PickDayTypeCommand));
            }
        }

        public ICommand PickTimeCommand
        {
            get { return pickTimeCommand; }
            protected set
            {
                if (Equals(pickTimeCommand, value)) return;
                pickTimeCommand = value;
                RaisePropertyChanged(nameof(PickTimeCommand));
            }
        }

        public ICommand GoToSettingsCommand
        {
            get { return goToSettingsCommand; }
            protected set
            {
                if (Equals(goToSettingsCommand, value)) return;
                goToSettingsCommand = value;
                RaisePropertyChanged(nameof(GoToSettingsCommand));
            }
        }

        public ICommand ReregisterCommand
        {
            get { return reregisterCommand; }
            protected set
            {
                if (Equals(reregisterCommand, value)) return;
                reregisterCommand = value;
                RaisePropertyChanged(nameof(ReregisterCommand));
            }
        }

        public ICommand OpenHibernationSettingsCommand
        {
            get { return openHibernationSettingsCommand; }
            protected set
            {
                if (Equals(openHibernationSettingsCommand, value)) return;
                openHibernationSettingsCommand = value;
                RaisePropertyChanged(nameof(OpenHibernationSettingsCommand));
            }
        }

        public string HibernationOpenSettingsDescription
        {
            get { return hibernationOpenSettingsDescription; }
            set
            {
                if (string.Equals(hibernationOpenSettingsDescription, value, StringComparison.Ordinal)) return;
                hibernationOpenSettingsDescription = value;
                RaisePropertyChanged(nameof(HibernationOpenSettingsDescription));
            }
        }

        public AlarmPageModel()
        {
            BrokenRules = new List<string>();
            // Goes through the setter, which writes the same value back to Settings when it
            // differs from the field's default of false.
            AlarmEnabled = Settings.AlarmEnabled;
            Time = Settings.AlarmHour;
            // The stored int is cast without a range check; an unknown value falls through to the
            // default text in DayTypeDescription.
            DayType = (DayType) Settings.AlarmDayType;

            SetWasteCalendarTypes();

            // Each command wraps an async method. Failures in Save are caught inside it; the
            // picker methods have no handler of their own.
            SaveCommand = new Command(async () => { await Save(); });
            PickWasteTypeCommand = new Command(async () => { await OpenPickWasteType(); });
            PickDayTypeCommand = new Command(async () => { await OpenPickDayType(); });
            PickTimeCommand = new Command(async () => { await OpenPickTime(); });
            GoToSettingsCommand = new Command(() => { OpenSettings(); });
            ReregisterCommand = new Command(async () => { await ReregisterForPush(); });
            push = Xamarin.Forms.DependencyService.Get<IPushNotifications>();

            // Off Android, the constructor stops here, so OpenHibernationSettingsCommand and
            // HibernationOpenSettingsDescription stay null.
            if (Device.RuntimePlatform != Device.Android) return;

            OpenHibernationSettingsCommand = new Command(() => { OpenHibernationSettings(); });

            // Picks the name of the settings screen to show. Samsung comes first at any API level
            // (the manufacturer is compared in lowercase), then API 33 and up, then 31 and up,
            // otherwise the default. For example, a non-Samsung device on API 32 gets the Api31
            // text.
            var apiLevel = DependencyService.Get<IAndroidInfo>().GetApiLevel();
            HibernationOpenSettingsDescription = (DeviceInfo.Manufacturer?.ToLower() == "samsung") ? AppResources.HibernationExemptRequestSettingsNameSamsung :
                apiLevel >= 33 ? AppResources.HibernationExemptRequestSettingsNameApi33 :
                apiLevel >= 31 ? AppResources.HibernationExemptRequestSettingsNameApi31 :
                AppResources.HibernationExemptRequestSettingsName;
        }

        /// <summary>
        /// Receives the value a picker page hands back. An int is taken as the hour and a DayType
        /// as the day type; each is set on the page and saved to Settings at once, so Save sends
        /// it. Any other returned value is ignored.
        /// </summary>
        public override void ReverseInit(object returnedData)
        {
            base.ReverseInit(returnedData);

            if (returnedData is int)
            {
                Time = (int) returnedData;
                Settings.AlarmHour = Time;
            }
            else if (returnedData is DayType)
            {
                DayType = (DayType) returnedData;
                Settings.AlarmDayType = (int) DayType;
            }
        }

        /// <summary>
        /// Runs in this order: visibility is recomputed first, then the waste types are reloaded
        /// from Settings so changes made while the page was hidden show up. The push-settings
        /// subscription lasts only until ViewIsDisappearing removes it.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            await SetVisibility();
            SetWasteCalendarTypes();
            MessagingService.Current.Subscribe(MessageKeys.PushSettingsChanged, async x => { await SetVisibility(); });
            CheckAppHibernationState();
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            MessagingService.Current.Unsubscribe(MessageKeys.PushSettingsChanged);
        }

        /// <summary>
        /// The loading dialog is shown first. It is hidden, along with the network indicator, in
        /// the finally block on every path: success, broken rules, or an exception. Only a
        /// successful SaveAlarm leads to the analytics event and the switch to the main page; the
        /// return still passes through finally.
        /// </summary>
        private async Task Save()
        {
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Saving, MaskType.Black);

                if (ValidateSettings())
                {
                    ShowNetworkActivityIndicator();

                    var notificationsApi = new NotificationsApi();
                    // Built only from Settings, not from the page's properties. This relies on the
                    // AlarmEnabled setter and ReverseInit having already persisted the user's
                    // choices. Platform is "apns" on iOS and "gcm" on any other platform.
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
                        Language = App.Language,
                        Platform = Device.RuntimePlatform == Device.iOS ? "apns" : "gcm",
                    };
                    await notificationsApi.SaveAlarm(alarm);
                    Analytics.TrackEvent(LogKeys.AlarmSaved, new Dictionary<string, string>
                    {
                        {"AlertHour", Settings.AlarmHour.ToString()},
                        {"DayType", Settings.AlarmDayType.ToString()},
                        {"ObjectCode", Settings.ObjectCode},
                        {"AlarmEnabled", Settings.AlarmEnabled.ToString()},
                        {"RegionKey", Settings.RegionKey},
                    });

                    App.Instance.SwitchToMainPage();
                    return;
                }

                // Reached only when validation fails. Each broken rule becomes one line of the
                // alert.
                MessagingUtils.SendErrorAlert(string.Join("\n", BrokenRules));
            }
            catch (Exception)
            {
                // Any exception, from the API call or elsewhere in the try block, shows one
                // generic could-not-save alert.
                MessagingUtils.SendErrorAlert(AppResources.CouldntSaveAlarm);
            }
            finally
            {
                HideNetworkActivityIndicator();
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// The only rule is that at least one waste type is selected. The list is rebuilt from
        /// Settings in the constructor and on each appearance.
        /// </summary>
        private bool ValidateSettings()
        {
            BrokenRules.Clear();

            if (WasteCalendarTypes.Count == 0)
                BrokenRules.Add(AppResources.NoValidWasteTypesSelected);

            return BrokenRules.Count == 0;
        }

        private async Task ReregisterForPush()
        {
            if (push == null) return;

            // Set before the registration is awaited, so the page shows its setting-up state
            // meanwhile. SetVisibility then works out all the flags again from Settings.
            IsSettingUp = true;
            await push.RegisterForNotifications();
            await SetVisibility();
        }

        /// <summary>
        /// There are three branches. Offline, the page is not editable, but IsPushEnabled is set to
        /// true, so the push-disabled state is not shown. Online with native push on, the page is
        /// editable when the device is registered, shows setting-up while registration is in
        /// progress, and otherwise shows the registration error. Online with native push off, every
        /// flag is false.
        /// </summary>
        public override async Task SetVisibility()
        {
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                if (await push.IsNativePushEnabled())
                {
                    IsPushEnabled = true;

                    if (Settings.IsDeviceRemoteRegistered)
                    {
                        IsEditable = true;
                        IsRegistrationError = false;
                        IsSettingUp = false;
                    }
                    else if (Settings.IsRegisteringForPush)
                    {
                        IsEditable = false;
                        IsRegistrationError = false;
                        IsSettingUp = true;
                    }
                    else
                    {
                        IsEditable = false;
                        IsRegistrationError = true;
                        IsSettingUp = false;
                    }
                }
                else
                {
                    IsPushEnabled = false;
                    IsEditable = false;
                    IsRegistrationError = false;
                    IsSettingUp = false;
                }
            }
            else
            {
                IsEditable = false;
                IsRegistrationError = false;
                IsSettingUp = false;
                IsPushEnabled = true;
            }
        }

        private async Task CheckAppHibernationState()
        {
            if (Device.RuntimePlatform != Device.Android) return;
            
            // Android only. The warning shows whenever the platform service reports that
            // hibernation is active for the app.
            ShowAppHibernationWarning = await DependencyService.Get<IHibernationSettings>().HibernationIsActive();
        }

        private void OpenHibernationSettings()
        {
            if (Device.RuntimePlatform != Device.Android) return;

            DependencyService.Get<IHibernationSettings>().OpenHibernationSettings();
        }

        /// <summary>
        /// Counts the six flags in the array. With none set it shows the prompt, and with one set
        /// it shows that type's name. With more, it shows the count and the Selected text: for
        /// example, with bio and paper set it gives "2 " followed by the Selected text.
        /// </summary>
        private string CreateWasteTypeDescription()
        {
            var present = new[]
            {
                Settings.AlarmReceiveBest,
                Settings.AlarmReceiveBio,
                Settings.AlarmReceiveChristmas,
                Settings.AlarmReceiveGeneral,
                Settings.AlarmReceivePaper,
                Settings.AlarmReceivePlastic
            };

            var selected = present.Count(x => x);

            if (selected == 0) return AppResources.PickWasteType;

            if (selected == 1)
            {
                // These checks cover the same six flags as the array, so one of them matches
                // whenever exactly one is set.
                if (Settings.AlarmReceiveBio) return AppResources.WasteTypeBio;
                if (Settings.AlarmReceiveBest) return AppResources.WasteTypeBest;
                if (Settings.AlarmReceiveChristmas) return AppResources.WasteTypeChristmas;
                if (Settings.AlarmReceivePaper) return AppResources.WasteTypePaper;
                if (Settings.AlarmReceivePlastic) return AppResources.WasteTypePlastic;
                if (Settings.AlarmReceiveGeneral) return AppResources.WasteTypeGeneral;
            }

            return $"{present.Count(x => x)} {AppResources.Selected}";
        }

        /// <summary>
        /// Builds the list in a fixed order, one entry per flag set in Settings. An empty list is
        /// what makes ValidateSettings fail.
        /// </summary>
        private void SetWasteCalendarTypes()
        {
            var result = new List<WasteCalendarType>();

            if (Settings.AlarmReceiveBest) result.Add(WasteCalendarType.BestBag);
            if (Settings.AlarmReceiveBio) result.Add(WasteCalendarType.Bio);
            if (Settings.AlarmReceiveChristmas) result.Add(WasteCalendarType.Christmas);
            if (Settings.AlarmReceiveGeneral) result.Add(WasteCalendarType.GeneralWaste);
            if (Settings.AlarmReceivePaper) result.Add(WasteCalendarType.Paper);
            if (Settings.AlarmReceivePlastic) result.Add(WasteCalendarType.Plastic);

            WasteCalendarTypes = result;
        }

        private void OpenSettings()
        {
            // Hands off to the platform push service. Without one, the user gets an error alert
            // instead.
            if (push != null) push.OpenSettings();
            else MessagingUtils.SendErrorAlert(AppResources.CannotOpenSettings);
        }

        private async Task OpenPickWasteType()
        {
            if (openingPage) return;

            openingPage = true;
            // The flag is cleared only after this await completes.
            await CoreMethods.PushPageModel<PickWasteTypePageModel>();
            openingPage = false;
        }

        private async Task OpenPickDayType()
        {
            if (openingPage) return;

            openingPage = true;
            // The current day type is passed as init data to the picker page.
            await CoreMethods.PushPageModel<PickDayTypePageModel>(DayType);
            openingPage = false;
        }

        private async Task OpenPickTime()
        {
            if (openingPage) return;

            openingPage = true;
            // The current hour is passed as init data to the picker page.
            await CoreMethods.PushPageModel<PickTimePageModel>(Time);
            openingPage = false;
        }
    }
}
