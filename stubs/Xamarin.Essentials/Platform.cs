// Stand-in for Xamarin.Essentials' Android build: the device's manufacturer and the current activity, read from stubs/Android.
using Android.App;
using Android.Content;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        public static string Manufacturer => Build.Manufacturer;
    }

    public static class Platform
    {
        public static void Init(Activity activity, Bundle bundle)
        {
            CurrentActivity = activity;
        }

        public static Context AppContext => Application.Context;

        public static Activity CurrentActivity { get; private set; }
    }
}
