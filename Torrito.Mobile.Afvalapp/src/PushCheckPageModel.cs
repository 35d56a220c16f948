/*
 * Checks, for a support page, each step that push reminders depend on: whether the device has an
 * install id, whether the server knows that installation, whether native push is enabled, and
 * whether an alarm is stored on the server, active, and identical to the local settings. Init
 * queues four checks on the main thread, and only when connected. Each check sets its Checking
 * flag, writes its result into a bound property, then clears the flag. The alarm fetch also feeds
 * the enabled and saved-local checks, which share its busy window. ShowInstallIdCommand can run
 * only once HasInstallId is true.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using FreshMvvm;
using Microsoft.AppCenter.Analytics;
using Plugin.Connectivity;
using Refit;
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Interfaces;
using Torrito.Mobile.Afvalapp.Models;
using Torrito.Mobile.Afvalapp.Resx;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
    /// <summary>
    /// Diagnostics page: each push-setup check has a result flag and a Checking flag that the view
    /// can show while the check runs.
    /// </summary>
    public class PushCheckPageModel : BasePageModel
    {
        /// <summary>
        /// Result flags start false as bool defaults and only turn true after a successful check,
        /// so offline or before the checks finish every row reads as failed.
        /// </summary>
        private bool _hasInstallId;
        private bool _isInstallIdRemoteRegistered;
        private bool _isLocalPushEnabled;
        private bool _isAlarmSavedRemote;
        private bool _isAlarmSavedLocal;
        private bool _isAlarmEnabled;

        /// <summary>
        /// Busy flags, true only between the start and end of the matching check.
        /// </summary>
        private bool _checkingHasInstallId;
        private bool _checkingIsInstallIdRemoteRegistered;
        private bool _checkingIsLocalPushEnabled;
        private bool _checkingIsAlarmSavedRemote;
        private bool _checkingIsAlarmSavedLocal;
        private bool _checkingIsAlarmEnabled;

        /// <summary>
        /// Built on first access of ShowInstallIdCommand and reused afterwards.
        /// </summary>
        private ICommand showInstallIdCommand;

        /// <summary>
        /// Read once when the page model is constructed; a token stored in Settings later is not
        /// picked up until a new instance is created.
        /// </summary>
        public string PushToken { get; } = Settings.DeviceToken;

        /// <summary>
        /// Set only by CheckHasInstallId; the setter also refreshes the command that depends on it.
        /// </summary>
        public bool HasInstallId
        {
            get => _hasInstallId;
            set
            {
                // The guard skips both notifications when the value is unchanged, so the command
                // is only re-queried on a real change.
                if (_hasInstallId == value)
                {
                    return;
                }

                _hasInstallId = value;
                // ShowInstallIdCommand's can-execute depends on HasInstallId, so the property is
                // raised again for the binding to refresh.
                RaisePropertyChanged(nameof(ShowInstallIdCommand));
                RaisePropertyChanged(nameof(HasInstallId));
            }
        }

        public bool IsInstallIdRemoteRegistered
        {
            get => _isInstallIdRemoteRegistered;
            set
            {
                if (_isInstallIdRemoteRegistered == value)
                {
                    return;
                }

                _isInstallIdRemoteRegistered = value;
                RaisePropertyChanged(nameof(IsInstallIdRemoteRegistered));
            }
        }

        public bool IsLocalPushEnabled
        {
            get => _isLocalPushEnabled;
            set
            {
                if (_isLocalPushEnabled == value)
                {
                    return;
                }

                _isLocalPushEnabled = value;
                RaisePropertyChanged(nameof(IsLocalPushEnabled));
            }
        }

        public bool IsAlarmSavedRemote
        {
            get => _isAlarmSavedRemote;
            set
            {
                if (_isAlarmSavedRemote == value)
                {
                    return;
                }

                _isAlarmSavedRemote = value;
                RaisePropertyChanged(nameof(IsAlarmSavedRemote));
            }
        }

        public bool IsAlarmSavedLocal
        {
            get => _isAlarmSavedLocal;
            set
            {
                if (_isAlarmSavedLocal == value)
                {
                    return;
                }

                _isAlarmSavedLocal = value;
                RaisePropertyChanged(nameof(IsAlarmSavedLocal));
            }
        }

        public bool IsAlarmEnabled
        {
            get => _isAlarmEnabled;
            set
            {
                if (_isAlarmEnabled == value)
                {
                    return;
                }

                _isAlarmEnabled = value;
                RaisePropertyChanged(nameof(IsAlarmEnabled));
            }
        }

        public bool CheckingHasInstallId
        {
            get => _checkingHasInstallId;
            set
            {
                if (_checkingHasInstallId == value)
                {
                    return;
                }

                _checkingHasInstallId = value;
                RaisePropertyChanged(nameof(CheckingHasInstallId));
            }
        }
        public bool CheckingIsInstallIdRemoteRegistered
        {
            get => _checkingIsInstallIdRemoteRegistered;
            set
            {
                if (_checkingIsInstallIdRemoteRegistered == value)
                {
                    return;
                }

                _checkingIsInstallIdRemoteRegistered = value;
                RaisePropertyChanged(nameof(CheckingIsInstallIdRemoteRegistered));
            }
        }

        public bool CheckingIsLocalPushEnabled
        {
            get => _checkingIsLocalPushEnabled;
            set
            {
                if (_checkingIsLocalPushEnabled == value)
                {
                    return;
                }

                _checkingIsLocalPushEnabled = value;
                RaisePropertyChanged(nameof(CheckingIsLocalPushEnabled));
            }
        }

        public bool CheckingIsAlarmSavedRemote
        {
            get => _checkingIsAlarmSavedRemote;
            set
            {
                if (_checkingIsAlarmSavedRemote == value)
                {
                    return;
                }

                _checkingIsAlarmSavedRemote = value;
                RaisePropertyChanged(nameof(CheckingIsAlarmSavedRemote));
            }
        }

        public bool CheckingIsAlarmSavedLocal
        {
            get => _checkingIsAlarmSavedLocal;
            set
            {
                if (_checkingIsAlarmSavedLocal == value)
                {
                    return;
                }

                _checkingIsAlarmSavedLocal = value;
                RaisePropertyChanged(nameof(CheckingIsAlarmSavedLocal));
            }
        }

        public bool CheckingIsAlarmEnabled
        {
            get => _checkingIsAlarmEnabled;
            set
            {
                if (_checkingIsAlarmEnabled == value)
                {
                    return;
                }

                _checkingIsAlarmEnabled = value;
                RaisePropertyChanged(nameof(CheckingIsAlarmEnabled));
            }
        }

        /// <summary>
        /// The execute handler ignores its argument and shows the install id alert; the can-execute
        /// handler reads HasInstallId each time the view asks.
        /// </summary>
        public ICommand ShowInstallIdCommand => showInstallIdCommand ?? (showInstallIdCommand = new Command((arg) =>
                                                {
                                                    ShowInstallId();
                                                },
																				(arg) =>
                                                { return HasInstallId; }));

        public PushCheckPageModel()
        {
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            // When offline no check runs and every result stays false.
            if (CrossConnectivity.Current.IsConnected)
            {
                // The checks start on the main thread, so the bound properties are set there, and
                // run at the same time while they await.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // This check is synchronous, so its callback completes without awaiting.
                    CheckHasInstallId();
                });
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await CheckIsInstallIdRemoteRegistered();
                });
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await CheckIsLocalPushEnabled();
                });
                // The enabled and saved-local checks are not queued here; they run inside this one
                // after the alarm has been fetched.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await CheckIsAlarmSavedRemote();
                });
            }
        }

        private void ShowInstallId()
        {
            // Shows the install id as stored in Settings at the moment of the tap.
            MessagingUtils.SendAlert(AppResources.YourInstallId, Settings.InstallId);
        }

        /// <summary>
        /// Asks the platform's IPushNotifications implementation whether native push is on; when
        /// none is registered, DependencyService.Get returns null and the result is false.
        /// </summary>
        private async Task CheckIsLocalPushEnabled()
        {
            CheckingIsLocalPushEnabled = true;
            IPushNotifications pushNotifications = DependencyService.Get<IPushNotifications>();
            if (pushNotifications != null)
            {
                IsLocalPushEnabled = await pushNotifications.IsNativePushEnabled();
            }
            else
            {
                IsLocalPushEnabled = false;
            }
            CheckingIsLocalPushEnabled = false;
        }

        /// <summary>
        /// The busy flag is raised and cleared within one synchronous call, so the busy state is
        /// never shown for this row.
        /// </summary>
        private void CheckHasInstallId()
        {
            CheckingHasInstallId = true;
            // An all-zero GUID string counts as no install id having been assigned.
            HasInstallId = Settings.InstallId != Guid.Empty.ToString();
            CheckingHasInstallId = false;
        }

        private async Task CheckIsInstallIdRemoteRegistered()
        {
            CheckingIsInstallIdRemoteRegistered = true;
            // Without an install id there is nothing to look up, so the server is not called and
            // the result is false.
            if (Settings.InstallId == Guid.Empty.ToString())
            {
                IsInstallIdRemoteRegistered = false;
            }
            else
            {
                try
                {
                    NotificationsApi api = new NotificationsApi();
                    // Only whether the call succeeds matters; the returned installation is not
                    // inspected.
                    await api.GetInstallation(Settings.InstallId);
                    IsInstallIdRemoteRegistered = true;
                }
                catch (Exception ex)
                {
                    // A 404 means the installation is not registered; other errors, a network
                    // failure too, leave the previous value, which is false unless set before.
                    IsInstallIdRemoteRegistered &= (ex as ApiException)?.StatusCode != HttpStatusCode.NotFound;
                }
            }
            CheckingIsInstallIdRemoteRegistered = false;
        }

        /// <summary>
        /// Fetches the stored alarm once and derives three results from it: saved remotely,
        /// enabled, and matching the local settings.
        /// </summary>
        private async Task CheckIsAlarmSavedRemote()
        {
            CheckingIsAlarmSavedRemote = true;
            // The enabled and saved-local checks depend on the fetched alarm, so their busy flags
            // are set together with this one.
            CheckingIsAlarmEnabled = true;
            CheckingIsAlarmSavedLocal = true;

            // Without an install id only IsAlarmSavedRemote is set to false; IsAlarmEnabled and
            // IsAlarmSavedLocal keep their earlier values, false on a fresh page.
            if (Settings.InstallId == Guid.Empty.ToString())
            {
                IsAlarmSavedRemote = false;
            }
            else
            {
                try
                {
                    NotificationsApi api = new NotificationsApi();
                    // The dependent checks run only after this call succeeds, so they always get a
                    // fetched alarm.
                    Alarm alarm = await api.GetAlarm(Settings.InstallId);
                    IsAlarmSavedRemote = true;
                    CheckIsAlarmEnabled(alarm);
                    CheckIsAlarmSavedLocal(alarm);
                }
                catch (Exception ex)
                {
                    // Without a fetched alarm there is nothing to compare, so enabled and
                    // saved-local are reported as false.
                    IsAlarmSavedRemote &= (ex as ApiException)?.StatusCode != HttpStatusCode.NotFound;
                    IsAlarmEnabled = false;
                    IsAlarmSavedLocal = false;
                }
            }
            // All three busy flags are cleared together after either branch, since the catch above
            // does not rethrow.
            CheckingIsAlarmSavedRemote = false;
            CheckingIsAlarmEnabled = false;
            CheckingIsAlarmSavedLocal = false;
        }

        /// <summary>
        /// Mirrors the server's IsActive flag directly; local settings play no part in this result.
        /// </summary>
        private void CheckIsAlarmEnabled(Alarm alarm)
        {
            IsAlarmEnabled = alarm.IsActive;
        }

        /// <summary>
        /// For example, Settings.AlarmHour 7 against alarm.AlertHour 8 gives false even when the
        /// day type and all waste-type flags agree.
        /// </summary>
        private void CheckIsAlarmSavedLocal(Alarm alarm)
        {
            // True only when the hour, day type and all six waste-type flags in Settings match the
            // server alarm; one difference makes it false.
            IsAlarmSavedLocal = Settings.AlarmHour == alarm.AlertHour &&
                                Settings.AlarmDayType == alarm.DayType &&
                                Settings.AlarmReceiveBest == alarm.HasAlertBestBag &&
                                Settings.AlarmReceiveBio == alarm.HasAlertBio &&
                                Settings.AlarmReceivePaper == alarm.HasAlertPaper &&
                                Settings.AlarmReceiveChristmas == alarm.HasAlertChristmas &&
                                Settings.AlarmReceiveGeneral == alarm.HasAlertGeneralWaste &&
                                Settings.AlarmReceivePlastic == alarm.HasAlertPlastic;
        }
    }
}
