/*
 * Receives Firebase Cloud Messaging events for the app. A refreshed token is saved to Settings and
 * passed to the IPushNotifications registration. An incoming data message becomes a local
 * notification: its "msg" value is the notification text, and its "param" value, if present, is
 * put on the launch intent as "newsId" and also selects the news channel. Before posting, the
 * active notifications are scanned, so a repeat of text already on screen replaces that
 * notification instead of adding a new one.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Firebase.Messaging;
using Java.Util;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Torrito.Mobile.Afvalapp.Droid.Notifications;
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Interfaces;
using Torrito.Mobile.Afvalapp.Services;
using Settings = Torrito.Mobile.Afvalapp.Helpers.Settings;
using Color = Xamarin.Forms.Color;
using Torrito.Mobile.Afvalapp.Droid.Helpers;

namespace Torrito.Mobile.Afvalapp.Droid.Notifications
{
    /// <summary>
    /// Service for handling Firebase messages.
    /// </summary>
    [Service(Name = "torrito.mobile.afvalapp.droid.notifications.FcmMessagingService")]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FcmMessagingService : FirebaseMessagingService
    {
        /// <summary>
        /// Called when a new token is generated automatically by FCM.
        /// This method is when your refreshed FCM token should be sent to the app server.
        /// </summary>
        /// <param name="newFcmToken"></param>
        public override async void OnNewToken(string newFcmToken)
        {
            Android.Util.Log.Debug("FCM---------------------", "Refreshed FCM Token: " + newFcmToken);

            // A null token stops here, before it is stored or registered and before the base call.
            if (newFcmToken == null)
            {
                Android.Util.Log.Warn("TORRITO Milieuapp", "Empty FCM refresh token received.");
                return;
            }
            
            try
            {
                Settings.DeviceToken = newFcmToken;
                var pushNotifications = DependencyService.Get<IPushNotifications>();

                // RegisterDevice is awaited only when a platform implementation is registered; any
                // failure is logged and swallowed, so the base call still runs.
                if (pushNotifications != null)
                    await pushNotifications.RegisterDevice(newFcmToken);
            }
            catch (System.Exception ex)
            {
                ex.Data["method"] = "FcmMessagingService.OnNewToken();";
                System.Console.WriteLine("Unable to register Hub" + ex);
            }

            base.OnNewToken(newFcmToken);
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            Android.Util.Log.Debug("TORRITO Milieuapp", "Received Notification");
            try
            {
                string alertMessage = "";
                string parameter = "";
                // Both values default to empty strings, so a message carrying neither key still
                // produces a notification with empty text; a null message or null data map
                // produces none.
                if (message != null && message.Data != null)
                {
                    if (message.Data.ContainsKey("msg"))
                    {
                        message.Data.TryGetValue("msg", out alertMessage);
                        System.Console.WriteLine(alertMessage);
                    }

                    if (message.Data.ContainsKey("param"))
                    {
                        message.Data.TryGetValue("param", out parameter);
                        System.Console.WriteLine(parameter);
                    }

                    SendNotification(alertMessage, parameter);
                }
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("Error parsing message: " + e);
            }
        }

        void SendNotification(string message, string parameter)
        {
            var intent = new Intent(this, typeof(MainActivity));
            // ClearTop with NewTask starts MainActivity in a task and closes any activities above
            // an existing MainActivity instance.
            intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
            
            if (!string.IsNullOrEmpty(parameter))
            {
                intent.PutExtra("newsId", parameter);
                Log.Debug("TORRITO Milieuapp", "NewsID was: " + parameter);
            }

            var bigTextStyle = new Notification.BigTextStyle();
            bigTextStyle.BigText(message);

            //FLAG_IMMUTABLE is required on Android 12+ devices and has been available for Android 6+ devices
            // The request code differs per text and news item, so a later notification does not
            // overwrite the extras of this one's pending intent.
            var pendingIntent = PendingIntent.GetActivity(this, (message + parameter).GetHashCode(), intent, PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent);

            Notification.Builder notificationBuilder = null;

            // With a parameter the news channel is used. Without one, text containing "melding" or
            // "report" (case-sensitive) goes to the user report channel and any other text to the
            // alarm channel. For example, "Nieuwe melding" with an empty parameter picks
            // UserReportNotificationChannelId, while the same text with parameter "12" picks
            // NewsNotificationChannelId.
            var channelId = string.IsNullOrEmpty(parameter)
                    ? message.Contains("melding") || message.Contains("report") ? FcmKeys.UserReportNotificationChannelId : FcmKeys.AlarmNotificationChannelId
                : FcmKeys.NewsNotificationChannelId;

            // From Android 8 (API 26) a notification needs a channel id; older versions use the
            // builder without a channel and turn on all default sound, vibration and lights
            // instead.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                notificationBuilder = new Notification.Builder(this, channelId)
                                            .SetSmallIcon(Resource.Drawable.notification_icon)
                                            .SetColor(Color.FromHex("#72b251").ToAndroid())
                                            .SetContentTitle("Milieu app")
                                            .SetContentText(message)
                                            .SetAutoCancel(true)
                                            .SetContentIntent(pendingIntent)
                                            .SetStyle(bigTextStyle);
            }
            else
            {
                notificationBuilder = new Notification.Builder(this)
                                            .SetSmallIcon(Resource.Drawable.notification_icon)
                                            .SetColor(Color.FromHex("#72b251").ToAndroid())
                                            .SetContentTitle("Milieu app")
                                            .SetContentText(message)
                                            .SetAutoCancel(true)
                                            .SetContentIntent(pendingIntent)
                                            .SetStyle(bigTextStyle)
                                            .SetDefaults(Android.App.NotificationDefaults.All);
            }

            var manager = (NotificationManager)GetSystemService(NotificationService);
            // The id either reuses an active notification with identical text or is a fresh one
            // from Settings. This call may also change the builder's defaults, so it must run
            // before Build.
            var notificationId = GetNotificationId(message, notificationBuilder);

            manager.Notify(notificationId, notificationBuilder.Build());
        }

        // Scans the extras of every active notification for "android.text", strips curly braces
        // from its string form and compares the result with the message. When several match, the
        // last match's id wins. A match also reduces the builder's defaults to lights only, which
        // takes effect because Build runs afterwards.
        int GetNotificationId(string message, Notification.Builder notificationBuilder)
        {
            var manager = (NotificationManager)GetSystemService(NotificationService);
            var notifications = manager.GetActiveNotifications();

            // -1 marks that no active notification showed the same text.
            int notificationIdWithDuplicateMessage = -1;
            foreach (var notification in notifications)
            {
                var bundle = notification.Notification.Extras;
                var notificationExtras = bundle.KeySet().ToDictionary(key => key, key => bundle.Get(key));

                if (notificationExtras.TryGetValue("android.text", out object notificationText))
                {
                    notificationText = notificationText.ToString().Replace("{", string.Empty).Replace("}", string.Empty);

                    if (notificationText.Equals(message))
                    {
                        notificationIdWithDuplicateMessage = notification.Id;
                        notificationBuilder.SetDefaults(NotificationDefaults.Lights);
                    }
                }
            }

            if (notificationIdWithDuplicateMessage != -1)
                return notificationIdWithDuplicateMessage;

            return Settings.GetUniqueNotificationId();
        }
    }
}
