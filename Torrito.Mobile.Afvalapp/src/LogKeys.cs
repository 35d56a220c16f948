/*
 * Fixed, human-readable event names, one for each distinct app event, such as screens opened,
 * choices picked, a lost connection or a settings outcome. Each one is a const, so its text is
 * copied into every assembly that uses it at build time, and changing a value means rebuilding
 * those callers. All 39 values differ from one another, so each text identifies exactly one event.
 */
namespace Torrito.Mobile.Afvalapp
{
    /// <summary>
    /// Log Keys, used for App logging, within model AppUsage
    /// </summary>
    public static class LogKeys
    {
        /// <summary>
        /// The value is the exact text, not the identifier; wording is not uniform, since most
        /// detail keys read "details opened" but ReportDetailOpened and RecycleItemDetailOpened
        /// read "detail opened", so match whole strings rather than patterns.
        /// </summary>
        public const string AppStarted = "App started";
        public const string NewsOpened = "News opened";
        public const string NewsDetailOpened = "News details opened";
        public const string WasteCalendarOpened = "Waste calendar opened";
        public const string AboutOpened = "About opened";
        public const string AdditionOpened = "Addition opened";
        /// <summary>
        /// AlarmSaved and MenuNavigated record actions rather than screens being opened.
        /// </summary>
        public const string AlarmSaved = "Alarm saved";
        public const string ContactOpened = "Contact opened";
        public const string MenuNavigated = "Menu navigated";
        public const string ParkDetailOpened = "Park details opened";
        public const string ParkLocationOpened = "Park location opened";
        public const string ParksOpened = "Parks opened";
        public const string ReportOverviewOpened = "Report overview opened";
        public const string ReportCategoryOpened = "Report category opened";
        public const string ReportCityOpened = "Report city opened";
        public const string ReportCreateOpened = "Report create opened";
        public const string ReportLocationOpened = "Report location opened";
        public const string ReportPhotoOpened = "Report photo opened";
        public const string ReportDetailOpened = "Report detail opened";
        public const string StoreDetailOpened = "Store details opened";
        public const string StoreLocationOpened = "Store location opened";
        public const string StoresOpened = "Stores opened";
        /// <summary>
        /// The three picked keys record choices; the text of WasteTypePicked is plural even though
        /// its name is singular.
        /// </summary>
        public const string WasteTypePicked = "Waste types picked";
        public const string TimePicked = "Time picked";
        public const string DayTypePicked = "Day type picked";
        public const string ProclaimerOpened = "Proclaimer opened";
        public const string TipDetailOpened = "Tip details opened";
        public const string TipsOpened = "Tips opened";
        public const string WasteCardOpened = "Waste card opened";
        public const string WasteDisposalLegendOpened = "Waste disposal legend opened";
        public const string WasteDisposalOpened = "Waste disposal opened";
        public const string WasteCollectionOpened = "Waste collection opened";
        public const string WasteCollectionDetailOpened = "Waste collection details opened";
        public const string WasteItemsOpened = "Waste items opened";
        public const string WasteItemDetailOpened = "Waste item details opened";
        /// <summary>
        /// Marks a dropped connection, which is an event and not a screen.
        /// </summary>
        public const string ConnectionDropped = "Connection dropped";
        /// <summary>
        /// SettingsSaved and SettingsInvalid are paired outcomes, one for settings that were saved
        /// and one for settings rejected as invalid.
        /// </summary>
        public const string SettingsSaved = "Settings saved";
        public const string SettingsInvalid = "Settings invalid";
        public const string RecycleItemDetailOpened = "Recycle item detail opened";
    }
}
