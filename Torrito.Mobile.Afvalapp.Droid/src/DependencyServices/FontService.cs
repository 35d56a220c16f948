/*
 * Reads the system-wide display configuration for shared code: the user's font scale factor and
 * the screen density in dots per inch.
 */
using Android.Content.Res;
using Torrito.Mobile.Afvalapp.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(Torrito.Mobile.Afvalapp.Droid.DependencyServices.FontService))]
namespace Torrito.Mobile.Afvalapp.Droid.DependencyServices
{
    public class FontService : IFontService
    {
        public float GetFontSize()
        {
            // This wraps a copy of the system configuration, and the returned scale is 1.0 at the
            // default text size.
            var configuration = new Configuration(Resources.System.Configuration);
            return configuration.FontScale;
        }

        public int GetDensityDpi()
        {
            var configuration = new Configuration(Resources.System.Configuration);
            return configuration.DensityDpi;
        }
    }
}
