namespace Torrito.Mobile.Afvalapp.Droid
{
    /// <summary>
    /// A platform language tag split into its parts: "gsw-CH" has the language code "gsw".
    /// </summary>
    public class PlatformCulture
    {
        public PlatformCulture(string platformCultureString)
        {
            LanguageCode = platformCultureString.Split('-')[0];
        }

        public string LanguageCode { get; }
    }
}
