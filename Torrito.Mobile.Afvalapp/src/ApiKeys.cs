namespace Torrito.Mobile.Afvalapp
{
    /// <summary>
    /// Api Key - all sensitive information should go in this class.
    /// </summary>
    public static class ApiKeys
    {
        /// <summary>
        /// One key per service, each paired with the base URL of the same name in Constants.
        /// </summary>
        public const string RegionalApiKey = "YOUR_REGIONAL_API_KEY";
        public const string NsiApiKey = "YOUR_NSI_API_KEY";
        public const string NotificationApiKey = "YOUR_NOTIFICATION_API_KEY";
    }
}
