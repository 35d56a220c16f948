namespace Torrito.Mobile.Afvalapp
{
    /// <summary>
    /// Message Keys for MVVM messages, they are used to communicate throughout the app.
    /// </summary>
    public static class MessageKeys
    {
        /// <summary>
        /// Each value is the name that senders and subscribers match on. A sender and a subscriber
        /// using different strings never meet, so values must stay unique and be changed on both
        /// sides together.
        /// </summary>
        public const string ConnectivityChanged = "ConnectivityChanged";
        public const string PushSettingsChanged = "PushSettingsChanged";
        public const string NavigationTriggered = "NavigationTriggered"; //to be used when after updating pushsettings a navigation needs to be triggered
        public const string RegionInformationChanged = "RegionInformationChanged";
        public const string WasteDisposalsPositionAcquired = "WasteDisposalsPositionAcquired"; //to be used in calendar detail page
        public const string ReportPositionAcquired = "ReportPositionAcquired"; //to be used in user report
        public const string ReportMapPinTapped = "ReportMapPinTapped"; //to be used in user report
        public const string WasteDisposalsUpdated = "WasteDisposalsUpdated"; //to be used in calendar detail page
        public const string WasteCalendarItemFound = "WasteCalendarItemFound"; //for notifying caller page
        public const string PersonalInformationChanged = "PersonalInformationChanged"; // when a changed address is used
        public const string WasteCalendarReloaded = "WasteCalendarReloaded";  // when a changed address is used
        public const string StoreLocationUpdated = "StoreLocationUpdated";  // when changes to the store location are made
        public const string ParkLocationUpdated = "ParkLocationUpdated";  // when changes to the park location are made
        public const string ParkDetailTabChanged = "ParkDetailTabChanged";
        public const string ForceReloadItems = "ForceReloadItems";  // when lists with MVVM data need to be reloaded
        public const string CategorySelected = "CategorySelected";  // when releated category is being picked
        public const string LocationCancelled = "LocationCancelled"; //to be used in user report detail page
        public const string ReportCancelled = "ReportCancelled"; //to be used in user report detail page
        public const string ReportDetailLocationSet = "ReportDetailLocationSet"; //to be used in user report
        public const string AllowReportingChanged = "AllowReportingChanged"; // to be used for when select city allows reporting
    }
}
