/*
 * Exposes the device's Android API level to shared code through the Xamarin.Forms dependency
 * service, as a plain integer.
 */
using Torrito.Mobile.Afvalapp.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(Torrito.Mobile.Afvalapp.Droid.DependencyServices.AndroidInfo))]
namespace Torrito.Mobile.Afvalapp.Droid.DependencyServices
{
    public class AndroidInfo : IAndroidInfo
    {
        public int GetApiLevel()
        {
            return (int)Android.OS.Build.VERSION.SdkInt;
        }
    }
}
