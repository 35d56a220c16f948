/*
 * Opens URIs in other Android apps through view intents. CanOpenAsync checks whether any activity
 * resolves the intent, and OpenAsync starts it. TryOpenAsync opens the URI only when that check
 * passes and returns the check's result. All three methods do their work synchronously and return
 * completed tasks.
 */
using Android.Content;
using Android.Net;
using Torrito.Mobile.Afvalapp.Interfaces;
using System;
using System.Linq;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(Torrito.Mobile.Afvalapp.Droid.DependencyServices.Launcher))]
namespace Torrito.Mobile.Afvalapp.Droid.DependencyServices
{
    public class Launcher : ILauncher
    {
        public Task<bool> CanOpenAsync(System.Uri uri)
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.OriginalString));

            if (Xamarin.Essentials.Platform.AppContext is null)
                return Task.FromResult(false);

            var packageManager = Xamarin.Essentials.Platform.AppContext.PackageManager;
            // MatchDefaultOnly limits matches to activities that accept the default category,
            // which is the category StartActivity adds for implicit intents.
            var resolves = packageManager.QueryIntentActivities(intent, Android.Content.PM.PackageInfoFlags.MatchDefaultOnly);
            return Task.FromResult(resolves.Any());
        }

        public Task OpenAsync(System.Uri uri)
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.OriginalString));

            // NewTask is required because the activity is started from the application context
            // rather than from an activity.
            intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);

            Xamarin.Essentials.Platform.AppContext.StartActivity(intent);
            return Task.CompletedTask;
        }

        public async Task<bool> TryOpenAsync(System.Uri uri)
        {
            var canOpen = await CanOpenAsync(uri);

            if (canOpen)
            {
                await OpenAsync(uri);
            }

            return canOpen;
        }
    }
}
