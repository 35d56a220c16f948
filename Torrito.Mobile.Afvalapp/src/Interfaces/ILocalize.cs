using System.Globalization;

namespace Torrito.Mobile.Afvalapp.Interfaces
{
    /// <summary>
    /// Interface of the Localization
    /// </summary>
    public interface ILocalize
    {
        /// <summary>
        /// Gets your Culture Info
        /// </summary>
        CultureInfo GetCurrentCultureInfo();

        /// <summary>
        /// Sets the language
        /// </summary>
        void SetLocale(CultureInfo ci);
    }
}
