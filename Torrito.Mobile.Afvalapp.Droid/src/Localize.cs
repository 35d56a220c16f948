using Xamarin.Forms;
using Torrito.Mobile.Afvalapp.Interfaces;
using System.Globalization;
using System.Threading;
using Java.Util;
using Locale = Java.Util.Locale;
using Torrito.Mobile.Afvalapp.Droid;

[assembly: Dependency(typeof(Localize))]
namespace Torrito.Mobile.Afvalapp.Droid
{
	public class Localize : ILocalize
	{
        /// <summary>
        /// Changes culture only for the calling thread; other threads keep their own cultures.
        /// </summary>
        public void SetLocale(CultureInfo ci)
		{
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }

		public CultureInfo GetCurrentCultureInfo()
		{
            var androidLocale = Locale.Default;
            // Android writes locales like "nl_NL", while .NET expects "nl-NL".
            var netLanguage = AndroidToDotnetLanguage(androidLocale.ToString().Replace("_", "-")); //2 letter android language doesn't work with globalization

            CultureInfo ci = null;
            // Tries the full tag first, then the fallback language code, and finally "en", so a
            // CultureInfo is always returned.
            try
            {
                ci = new CultureInfo(netLanguage); 
            }
            catch (CultureNotFoundException) //Local not created by xplat, use fallback
            {
                try
                {
                    var fallback = ToDotnetFallbackLanguage(new PlatformCulture(netLanguage));
                    ci = new CultureInfo(fallback);
                }
                catch (CultureNotFoundException)
                {
                    ci = new CultureInfo("en");
                }
            }
			return ci;
		}

        #region Globalization
        /// <summary>
        /// Renames Android tags that have no .NET culture of the same name; every other tag passes
        /// through unchanged.
        /// </summary>
        string AndroidToDotnetLanguage(string androidLanguage)
        {
            var netLanguage = androidLanguage;
            switch (androidLanguage)
            {
                case "ms-BN":   // "Malaysian (Brunei)" not supported .NET culture
                case "ms-MY":   // "Malaysian (Malaysia)" not supported .NET culture
                case "ms-SG":   // "Malaysian (Singapore)" not supported .NET culture
                    netLanguage = "ms"; // closest supported
                    break;
                case "in-ID":  // "Indonesian (Indonesia)" has different code in  .NET
                    netLanguage = "id-ID"; // correct code for .NET
                    break;
                case "gsw-CH":  // "Schwiizertüütsch (Swiss German)" has different code in  .NET
                    netLanguage = "de-CH"; // closest supported
                    break;
            }
            return netLanguage;
        }

        /// <summary>
        /// Used only after the full tag has failed to create a CultureInfo.
        /// </summary>
        string ToDotnetFallbackLanguage(PlatformCulture platCulture)
        {
            var netLanguage = platCulture.LanguageCode; // use the language code as fallback

            if (platCulture.LanguageCode == "gsw") //Android inexplicably fails to recognize gsw-* variants and defaults to skipping the region 
                netLanguage = "de-CH"; //gsw-CH does not work properly but de-CH does

            return netLanguage;
        }
        #endregion
    }
}
