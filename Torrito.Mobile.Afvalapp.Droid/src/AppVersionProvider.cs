
/*
 * Supplies the Android package's version name to shared code through the Xamarin.Forms
 * DependencyService. It reads the name from the PackageManager on every property access.
 */
using Android.Content;
using Torrito.Mobile.Afvalapp.Droid;
using Torrito.Mobile.Afvalapp.Interfaces;
using Xamarin.Forms;


[assembly: Dependency(typeof(AppVersionProvider))]
namespace Torrito.Mobile.Afvalapp.Droid
{
    public class AppVersionProvider : IAppVersionProvider
    {
        public string AppVersion
        {
            get
            {
                Context context = Android.App.Application.Context;
                var info = context.PackageManager.GetPackageInfo(context.PackageName, 0);

                // An absent VersionName yields an empty string, never null.
                return info.VersionName ?? "";
            }
        }
    }
}
