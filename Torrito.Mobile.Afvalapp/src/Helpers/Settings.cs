/*
 * Persists the app's preferences, address data, alarm options and push registration state as
 * key/value pairs through the Plugin.Settings store, with one static property per value. Every
 * getter reads the store afresh with its own default, so a key that was never written returns that
 * default, and every setter writes straight through. The AllowReports setter also broadcasts two
 * messages through FormsToolkit's MessagingService. GetUniqueNotificationId keeps a persisted
 * counter, and IsConnected alone is held only in memory.
 */
using System;

using Plugin.Settings;
using Plugin.Settings.Abstractions;
using FormsToolkit;

namespace Torrito.Mobile.Afvalapp.Helpers
{
	/// <summary>
	/// This is the Settings static class that can be used in your Core solution or in any
	/// of your client applications. All settings are laid out the same exact way with getters
	/// and setters. 
	/// </summary>
	public static class Settings
	{
		/// <summary>
		/// Looked up from CrossSettings.Current on each access rather than cached, so every
		/// property uses whichever store the plugin currently provides.
		/// </summary>
		private static ISettings AppSettings
		{
			get
			{
				return CrossSettings.Current;
			}
		}

        #region Setting Constants

        /// <summary>
        /// Each key string below is the name under which its value is saved on the device; changing
        /// one leaves existing stored values unreachable, and reads then fall back to the default.
        /// </summary>
        private const string CurrentLanguageKey = "currentLanguage_key";
        private static readonly string CurrentLanguageDefault = string.Empty;

        /// <summary>
        /// The address parts default to empty strings, so an unset house number, zipcode or
        /// addition reads as an empty string.
        /// </summary>
        private const string HouseNrKey = "houseNr_key";
        private static readonly string HouseNrDefault = string.Empty;

        private const string ZipcodeKey = "zipcode_key";
        private static readonly string ZipcodeDefault = string.Empty;

        private const string HouseNrAdditionKey = "houseNrAddition_key";
        private static readonly string HouseNrAdditionDefault = string.Empty;

        private const string WasteCardNrKey = "wasteCardNr_key";
        /// <summary>
        /// Unlike the other address fields, WasteCardNr reads as "MP" rather than empty until a
        /// value is stored.
        /// </summary>
        private static readonly string WasteCardNrDefault = "MP";

        private const string HasAcceptedProclaimerKey = "hasAcceptedProclaimer_key";
        private static readonly bool HasAcceptedProclaimerDefault = false;

        /// <summary>
        /// The stored key text differs from the property name and must stay exactly as written for
        /// saved values to be found.
        /// </summary>
        private const string HasCompletedSettingsKey = "hasCompleteSettings_key";
        private static readonly bool HasCompletedSettingsDefault = false;

        private const string StartedWithSettingsKey = "startedWithSettings_key";
        /// <summary>
        /// Defaults to true, so on a fresh install StartedWithSettings reads true until something
        /// writes false.
        /// </summary>
        private static readonly bool StartedWithSettingsDefault = true;

        private const string StreetKey = "street_key";
        private static readonly string StreetDefault = string.Empty;

        private const string CityKey = "city_key";
        private static readonly string CityDefault = string.Empty;

        private const string ObjectCodeKey = "objectCode_key";
        private static readonly string ObjectCodeDefault = string.Empty;

        /// <summary>
        /// RegionKey is also read by TranslateExtension, which appends it to resource names when
        /// looking for region-specific text.
        /// </summary>
        private const string RegionKeyKey = "regionKey_key";
        private static readonly string RegionKeyDefault = string.Empty;

        private const string ShowWeightKey = "showWeight_key";
        private static readonly bool ShowWeightDefault = false;

        private const string CityIdKey = "cityId_key";
        /// <summary>
        /// A long, so the long overloads of the settings store are used for CityId; an unset city
        /// reads as 0.
        /// </summary>
        private static readonly long CityIdDefault = 0L;

        private const string AllowReportsKey = "allowReports_key";
        private static readonly bool AllowReportsDefault = false;

        private const string SubjectCodeKey = "subjectCode_key";
        private static readonly string SubjectCodeDefault = string.Empty;

        /// <summary>
        /// The stored key text differs from the property name and must be kept as written.
        /// </summary>
        private const string ShowReportHistoryFromYearKey = "showReportHistoryFromReportYear_key";
        /// <summary>
        /// Evaluated once, when the Settings type is first initialized: if the process starts in
        /// year N and keeps running past new year, an unset value still reads as N until the next
        /// start.
        /// </summary>
        private static readonly int ShowReportHistoryFromYearDefault = DateTime.Now.Year;

        private const string CurrentLatitudeKey = "currentLatitude_key";
        /// <summary>
        /// Latitude and longitude default to 0, so an unset position reads as 0, 0 and cannot be
        /// told apart from a stored 0.
        /// </summary>
        private static readonly double CurrentLatitudeDefault = 0;

        private const string CurrentLongitudeKey = "currentLongitude_key";
        private static readonly double CurrentLongitudeDefault = 0;

        private const string AlarmHourKey = "alarmHour_key";
        /// <summary>
        /// AlarmHour and AlarmDayType default to 0; the accessory converters compare bound ints
        /// against these stored values to decide which row shows a checkmark.
        /// </summary>
        private static readonly int AlarmHourDefault = 0;

        private const string AlarmDayTypeKey = "alarmDayType_key";
        private static readonly int AlarmDayTypeDefault = 0;

        private const string AlarmEnabledKey = "alarmEnabled_key";
        private static readonly bool AlarmEnabledDefault = false;

        /// <summary>
        /// One opt-in flag per waste type, each off by default.
        /// </summary>
        private const string AlarmReceiveGeneralKey = "alarmReceiveGeneral_key";
        private static readonly bool AlarmReceiveGeneralDefault = false;

        private const string AlarmReceiveBioKey = "alarmReceiveBio_key";
        private static readonly bool AlarmReceiveBioDefault = false;

        private const string AlarmReceiveChristmasKey = "alarmReceiveChristmas_key";
        private static readonly bool AlarmReceiveChristmasDefault = false;

        private const string AlarmReceivePruningKey = "alarmReceivePruning_key";
        private static readonly bool AlarmReceivePruningDefault = false;

        private const string AlarmReceiveBestKey = "alarmReceiveBest_key";
        private static readonly bool AlarmReceiveBestDefault = false;

        private const string AlarmReceivePlasticKey = "alarmReceivePlastic_key";
        private static readonly bool AlarmReceivePlasticDefault = false;

        private const string AlarmReceivePaperKey = "alarmReceivePaper_key";
        private static readonly bool AlarmReceivePaperDefault = false;

        /// <summary>
        /// These keys lack the "_key" suffix used above; they are stored names too and must not be
        /// changed.
        /// </summary>
        private const string IsRegisteringForPushKey = "isRegisteringForPush";
        private static readonly bool IsRegisteringForPushDefault = false;

        private const string GooglePlayCheckedKey = "play_checked";
        private static readonly bool GooglePlayCheckedDefault = false;

        private const string PushNotificationsEnabledKey = "push_enabled";
        /// <summary>
        /// The push flags are stored independently; nothing in this class keeps them consistent
        /// with one another.
        /// </summary>
        private static readonly bool PushNotificationsEnabledDefault = false;

        private const string IsDeviceRemoteRegisteredKey = "device_remoteRegistered";
        private static readonly bool IsDeviceRemoteRegisteredDefault = false;

        private const string InstallIdKey = "install_id";
        /// <summary>
        /// An unset InstallId reads as the text form of Guid.Empty, not as an empty string or null.
        /// </summary>
        private static readonly string InstallIdDefault = Guid.Empty.ToString();

        private const string DeviceTokenKey = "device_token";
        private static readonly string DeviceTokenDefault = string.Empty;

        private const string AllowCalendarKey = "allow_calendar";
        /// <summary>
        /// Calendar access is allowed by default, unlike reports.
        /// </summary>
        private static readonly bool AllowCalendarDefault = true;

        private const string LastNotificationIdKey = "last_notification_id";
        /// <summary>
        /// The counter starts at 0, so the first id handed out is 1.
        /// </summary>
        private static readonly int LastNotificationIdDefault = 0;

        #endregion
		
        #region Settings Properties

        /// <summary>
        /// Each property below follows one pattern: the getter returns the stored value or the
        /// matching default, and the setter writes without comparing to the old value and without
        /// raising a change notification, so bindings are not told about updates.
        /// </summary>
        public static string CurrentLanguage
		{
			get { return AppSettings.GetValueOrDefault(CurrentLanguageKey, CurrentLanguageDefault); }
            set { AppSettings.AddOrUpdateValue(CurrentLanguageKey, value); }
        }

        public static string HouseNr
        {
            get { return AppSettings.GetValueOrDefault(HouseNrKey, HouseNrDefault); }
            set { AppSettings.AddOrUpdateValue(HouseNrKey, value); }
        }

        public static string Zipcode
        {
            get { return AppSettings.GetValueOrDefault(ZipcodeKey, ZipcodeDefault); }
            set { AppSettings.AddOrUpdateValue(ZipcodeKey, value); }
        }

        public static string HouseNrAddition
        {
            get { return AppSettings.GetValueOrDefault(HouseNrAdditionKey, HouseNrAdditionDefault); }
            set { AppSettings.AddOrUpdateValue(HouseNrAdditionKey, value); }
        }

        public static string WasteCardNr
        {
            get { return AppSettings.GetValueOrDefault(WasteCardNrKey, WasteCardNrDefault); }
            set { AppSettings.AddOrUpdateValue(WasteCardNrKey, value); }
        }

        public static bool HasAcceptedProclaimer
        {
            get { return AppSettings.GetValueOrDefault(HasAcceptedProclaimerKey, HasAcceptedProclaimerDefault); }
            set { AppSettings.AddOrUpdateValue(HasAcceptedProclaimerKey, value); }
        }

        public static bool HasCompletedSettings
        {
            get { return AppSettings.GetValueOrDefault(HasCompletedSettingsKey, HasCompletedSettingsDefault); }
            set { AppSettings.AddOrUpdateValue(HasCompletedSettingsKey, value); }
        }

        public static bool StartedWithSettings
        {
            get { return AppSettings.GetValueOrDefault(StartedWithSettingsKey, StartedWithSettingsDefault); }
            set { AppSettings.AddOrUpdateValue(StartedWithSettingsKey, value); }
        }

        public static string Street
        {
            get { return AppSettings.GetValueOrDefault(StreetKey, StreetDefault); }
            set { AppSettings.AddOrUpdateValue(StreetKey, value); }
        }

        public static string City
        {
            get { return AppSettings.GetValueOrDefault(CityKey, CityDefault); }
            set { AppSettings.AddOrUpdateValue(CityKey, value); }
        }

        public static string ObjectCode
        {
            get { return AppSettings.GetValueOrDefault(ObjectCodeKey, ObjectCodeDefault); }
            set { AppSettings.AddOrUpdateValue(ObjectCodeKey, value); }
        }

        public static string RegionKey
        {
            get { return AppSettings.GetValueOrDefault(RegionKeyKey, RegionKeyDefault); }
            set { AppSettings.AddOrUpdateValue(RegionKeyKey, value); }
        }

        /// <summary>
        /// The property name is plural while its key and default are singular; only the key text
        /// matters for what is stored.
        /// </summary>
        public static bool ShowWeights
        {
            get { return AppSettings.GetValueOrDefault(ShowWeightKey, ShowWeightDefault); }
            set { AppSettings.AddOrUpdateValue(ShowWeightKey, value); }
        }

        public static long CityId
        {
            get { return AppSettings.GetValueOrDefault(CityIdKey, CityIdDefault); }
            set { AppSettings.AddOrUpdateValue(CityIdKey, value); }
        }

        public static bool AllowReports
        {
            get { return AppSettings.GetValueOrDefault(AllowReportsKey, AllowReportsDefault); }
            set
            {
                // The value is written before the messages go out, so subscribers that read
                // AllowReports in their handlers already see the new value.
                AppSettings.AddOrUpdateValue(AllowReportsKey, value);
                // Both messages are sent on every set, even when the value is the same as before.
                MessagingService.Current.SendMessage(MessageKeys.AllowReportingChanged);
                MessagingService.Current.SendMessage(MessageKeys.RegionInformationChanged);
            }
        }

        public static string SubjectCode
        {
            get { return AppSettings.GetValueOrDefault(SubjectCodeKey, SubjectCodeDefault); }
            set { AppSettings.AddOrUpdateValue(SubjectCodeKey, value); }
        }

        /// <summary>
        /// Returns the stored year, or else the year captured when the type was initialized.
        /// </summary>
        public static int ShowReportHistoryFromYear
        {
            get { return AppSettings.GetValueOrDefault(ShowReportHistoryFromYearKey, ShowReportHistoryFromYearDefault); }
            set { AppSettings.AddOrUpdateValue(ShowReportHistoryFromYearKey, value); }
        }

        public static double CurrentLatitude
        {
            get { return AppSettings.GetValueOrDefault(CurrentLatitudeKey, CurrentLatitudeDefault); }
            set { AppSettings.AddOrUpdateValue(CurrentLatitudeKey, value); }
        }

        public static double CurrentLongitude
        {
            get { return AppSettings.GetValueOrDefault(CurrentLongitudeKey, CurrentLongitudeDefault); }
            set { AppSettings.AddOrUpdateValue(CurrentLongitudeKey, value); }
        }

        /// <summary>
        /// The hour checked by AlarmTimeToAccessoryConverter; the setter stores any int as given,
        /// with no range check.
        /// </summary>
        public static int AlarmHour
        {
            get { return AppSettings.GetValueOrDefault(AlarmHourKey, AlarmHourDefault); }
            set { AppSettings.AddOrUpdateValue(AlarmHourKey, value); }
        }

        /// <summary>
        /// The day type checked by AlarmDayTypeToAccessoryConverter; like AlarmHour, any int is
        /// stored as given.
        /// </summary>
        public static int AlarmDayType
        {
            get { return AppSettings.GetValueOrDefault(AlarmDayTypeKey, AlarmDayTypeDefault); }
            set { AppSettings.AddOrUpdateValue(AlarmDayTypeKey, value); }
        }

        public static bool AlarmEnabled
        {
            get { return AppSettings.GetValueOrDefault(AlarmEnabledKey, AlarmEnabledDefault); }
            set { AppSettings.AddOrUpdateValue(AlarmEnabledKey, value); }
        }

        public static bool AlarmReceiveGeneral
        {
            get { return AppSettings.GetValueOrDefault(AlarmReceiveGeneralKey, AlarmReceiveGeneralDefault); }
            set { AppSettings.AddOrUpdateValue(AlarmReceiveGeneralKey, value); }
        }

        public static bool AlarmReceiveBio
        {
            get { return AppSettings.GetValueOrDefault(AlarmReceiveBioKey, AlarmReceiveBioDefault); }
            set { AppSettings.AddOrUpdateValue(AlarmReceiveBioKey, value); }
        }

        public static bool AlarmReceiveChristmas
        {
            get { return AppSettings.GetValueOrDefault(AlarmReceiveChristmasKey, AlarmReceiveChristmasDefault); }
            set { AppSettings.AddOrUpdateValue(AlarmReceiveChristmasKey, value); }
        }

        public static bool AlarmReceivePruning
        {
            get { return AppSettings.GetValueOrDefault(AlarmReceivePruningKey, AlarmReceivePruningDefault); }
            set { AppSettings.AddOrUpdateValue(AlarmReceivePruningKey, value); }
        }

        public static bool AlarmReceiveBest
        {
            get { return AppSettings.GetValueOrDefault(AlarmReceiveBestKey, AlarmReceiveBestDefault); }
            set { AppSettings.AddOrUpdateValue(AlarmReceiveBestKey, value); }
        }

        public static bool AlarmReceivePlastic
        {
            get { return AppSettings.GetValueOrDefault(AlarmReceivePlasticKey, AlarmReceivePlasticDefault); }
            set { AppSettings.AddOrUpdateValue(AlarmReceivePlasticKey, value); }
        }

        public static bool AlarmReceivePaper
        {
            get { return AppSettings.GetValueOrDefault(AlarmReceivePaperKey, AlarmReceivePaperDefault); }
            set { AppSettings.AddOrUpdateValue(AlarmReceivePaperKey, value); }
        }

        public static bool IsRegisteringForPush
        {
            get { return AppSettings.GetValueOrDefault(IsRegisteringForPushKey, IsRegisteringForPushDefault); }
            set { AppSettings.AddOrUpdateValue(IsRegisteringForPushKey, value); }
        }

        public static bool GooglePlayChecked
        {
            get { return AppSettings.GetValueOrDefault(GooglePlayCheckedKey, GooglePlayCheckedDefault); }
            set { AppSettings.AddOrUpdateValue(GooglePlayCheckedKey, value); }
        }

        public static bool PushNotificationsEnabled
        {
            get { return AppSettings.GetValueOrDefault(PushNotificationsEnabledKey, PushNotificationsEnabledDefault); }
            set { AppSettings.AddOrUpdateValue(PushNotificationsEnabledKey, value); }
        }

        public static bool IsDeviceRemoteRegistered
        {
            get { return AppSettings.GetValueOrDefault(IsDeviceRemoteRegisteredKey, IsDeviceRemoteRegisteredDefault); }
            set { AppSettings.AddOrUpdateValue(IsDeviceRemoteRegisteredKey, value); }
        }

        /// <summary>
        /// Until a value is written this returns the Guid.Empty text, so comparing against
        /// Guid.Empty.ToString() shows whether an id was ever assigned.
        /// </summary>
        public static string InstallId
        {
            get { return AppSettings.GetValueOrDefault(InstallIdKey, InstallIdDefault); }
            set { AppSettings.AddOrUpdateValue(InstallIdKey, value); }
        }

        public static string DeviceToken
        {
            get { return AppSettings.GetValueOrDefault(DeviceTokenKey, DeviceTokenDefault); }
            set { AppSettings.AddOrUpdateValue(DeviceTokenKey, value); }
        }

        public static bool AllowCalendar
        {
            get { return AppSettings.GetValueOrDefault(AllowCalendarKey, AllowCalendarDefault); }
            set { AppSettings.AddOrUpdateValue(AllowCalendarKey, value); }
        }

        /// <summary>
        /// Counts up from the last id handed out, which is kept in the settings, so each
        /// notification gets an id of its own, also after a restart.
        /// </summary>
        public static int GetUniqueNotificationId()
        {
            // Example: with nothing stored the read gives 0, so id becomes 1 and 1 is written; the
            // next call reads 1 and returns 2.
            var id = AppSettings.GetValueOrDefault(LastNotificationIdKey, LastNotificationIdDefault) + 1;
            AppSettings.AddOrUpdateValue(LastNotificationIdKey, id);
            return id;
        }

        /// <summary>
        /// Held only in this static field and never written to the settings store, so it starts as
        /// false on each launch and is shared by all code in the process.
        /// </summary>
        private static bool isConnected;
        
        public static bool IsConnected {
            get { return isConnected; }
            set
            {
                // Assigning the current value again returns early; otherwise the field is simply
                // overwritten, with no notification sent.
                if (isConnected == value)
                    return;

                isConnected = value;
            }
        }

        #endregion
    }
}
