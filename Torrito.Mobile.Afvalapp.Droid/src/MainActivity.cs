using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.OS;
using Xamarin.Forms.Platform.Android;
using Torrito.Mobile.Afvalapp.Resx;
using Settings = Torrito.Mobile.Afvalapp.Helpers.Settings;

namespace Torrito.Mobile.Afvalapp.Droid
{
    /// <summary>
    /// The app's start: sets up Forms, maps, Essentials and the notification channels, then loads
    /// the app. A notification that names a news item ("newsId") opens it, also when it reaches
    /// the activity while it runs.
    /// </summary>
    [Activity(Label = "Milieu app", MainLauncher = true, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Forms.Init(this, savedInstanceState);
            Xamarin.FormsMaps.Init(this, savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);

            CreateNotificationChannels();

            // Push needs Google Play services; the check runs once and its answer is kept.
            if (!Settings.GooglePlayChecked)
            {
                Settings.PushNotificationsEnabled = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this) == ConnectionResult.Success;
                Settings.GooglePlayChecked = true;
            }

            LoadApplication(new App());

            OpenNewsItem(Intent);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            OpenNewsItem(intent);
        }

        void OpenNewsItem(Intent intent)
        {
            if (int.TryParse(intent?.GetStringExtra("newsId"), out var newsId))
            {
                // Taken off the intent so the item is offered once.
                intent.RemoveExtra("newsId");
                _ = App.Instance.OpenNewsItem(newsId);
            }
        }

        /// <summary>
        /// From Android 8 a notification shows only on a channel the app created.
        /// </summary>
        void CreateNotificationChannels()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
                return;

            var manager = (NotificationManager)GetSystemService(NotificationService);
            manager.CreateNotificationChannel(new NotificationChannel(FcmKeys.NewsNotificationChannelId, AppResources.MenuNews, NotificationImportance.Default));
            manager.CreateNotificationChannel(new NotificationChannel(FcmKeys.AlarmNotificationChannelId, AppResources.MenuNotifications, NotificationImportance.High));
            manager.CreateNotificationChannel(new NotificationChannel(FcmKeys.UserReportNotificationChannelId, AppResources.Reports, NotificationImportance.Default));
        }
    }
}
