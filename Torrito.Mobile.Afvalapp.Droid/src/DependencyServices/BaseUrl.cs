/*
 * Gives shared code the base URL of the APK's bundled asset folder, so that relative paths resolve
 * against packaged files.
 */
using Torrito.Mobile.Afvalapp.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(Torrito.Mobile.Afvalapp.Droid.DependencyServices.BaseUrl))]
namespace Torrito.Mobile.Afvalapp.Droid.DependencyServices
{
    public class BaseUrl : IBaseUrl
    {
        public string Get()
        {
            return "file:///android_asset/";
        }
    }
}
