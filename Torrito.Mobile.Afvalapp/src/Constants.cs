using System;
using System.Linq;

namespace Torrito.Mobile.Afvalapp
{
    /// <summary>
    /// Constant - place all constant secondary values in this class, like Api endpoints
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Nsi Api server used for retrieving calendar objects
        /// </summary>
        public static string NsiApiBaseUrl => ApiHost("https://app.wastecollection.example/nsi");

        /// <summary>
        /// Regional Api server, used everywhere else than calendar
        /// </summary>
        public static string RegionalApiBaseUrl => ApiHost("https://app.wastecollection.example/regional");

        /// <summary>
        /// Url for sending registration and receiving changes
        /// </summary>
        public static string NotificationApiBaseUrl => ApiHost("https://app.wastecollection.example/notifications");

        /// <summary>
        /// Duration in hours that a cached Regional api can be used 
        /// </summary>
        public const int DefaultRegionalCacheTimeout = 1;
        //Default test location latitude
        public const double LatitudeDefault = 50.848857;
        //Default test location longitude
        public const double LongitudeDefault = 5.995741;

        /// <summary>
        /// Default text-field length value - in case no text-field length could be retrieved from the database
        /// </summary>
        public const int DefaultRemarksFieldLength = 100;

        /// <summary>
        /// How many (user) reports will be shown in the home view
        /// </summary>
        public const int MaxShownRecentReportsInHome = 3;

        /// <summary>
        /// Unsigned, so a negative limit cannot be set; compare it against unsigned counts or cast,
        /// because mixing with int widens the comparison. At most six waste items are listed.
        /// </summary>
        public const uint MaxWasteItemsInCalendarList = 6u;

        /// <summary>
        /// The setting TORRITO_API_URL, when set, replaces the scheme and host of an API base url;
        /// "http://127.0.0.1:5080" turns ".../nsi" into "http://127.0.0.1:5080/nsi".
        /// </summary>
        static string ApiHost(string baseUrl)
        {
            var host = Environment.GetEnvironmentVariable("TORRITO_API_URL");
            return string.IsNullOrEmpty(host) ? baseUrl : host.TrimEnd('/') + new Uri(baseUrl).AbsolutePath;
        }
    }
}
