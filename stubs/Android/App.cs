// Stand-in for Android.App of Mono.Android: the application context, activities, services and notifications.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public class Application : ContextWrapper
    {
        public static Context Context { get; } = new Application();
    }

    public class Activity : ContextWrapper
    {
        public Intent Intent { get; private set; }

        /// <summary>
        /// Does nothing in this stub. On Android, an override that never calls base.OnCreate fails
        /// with SuperNotCalledException.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        /// <summary>
        /// The request code is ignored here, so no result ever comes back. Android reports the
        /// started activity's result to OnActivityResult with that code.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            StartActivity(intent);
        }

        /// <summary>The launcher starts the activity with its intent.</summary>
        public void PerformCreate(Intent intent, Bundle savedInstanceState)
        {
            Intent = intent;
            OnCreate(savedInstanceState);
        }

        /// <summary>An intent reaches the running activity.</summary>
        public void PerformNewIntent(Intent intent)
        {
            // The stub replaces Intent before OnNewIntent runs. On Android, the activity's Intent
            // keeps the starting intent until SetIntent is called, so code that reads Intent here
            // sees the new extras only in this stub.
            Intent = intent;
            OnNewIntent(intent);
        }
    }

    public class Service : ContextWrapper
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }

    [Flags]
    public enum NotificationDefaults { All = -1, Sound = 1, Vibrate = 2, Lights = 4 }

    [Flags]
    public enum PendingIntentFlags { Immutable = 0x04000000, UpdateCurrent = 0x08000000 }

    public enum NotificationImportance { Low = 2, Default = 3, High = 4 }

    public class PendingIntent : Java.Lang.Object
    {
        static readonly Dictionary<(Type, int), PendingIntent> _activities = new Dictionary<(Type, int), PendingIntent>();

        PendingIntent(Intent intent)
        {
            Intent = intent;
        }

        /// <summary>The intent sent when the pending intent fires.</summary>
        public Intent Intent { get; private set; }

        /// <summary>
        /// One pending intent per activity and request code; with UpdateCurrent a later call puts
        /// its intent (and so its extras) into the existing one, as Android does.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            // No mutability flag is checked here. Apps targeting API level 31 or higher get an
            // exception from Android when neither the immutable nor the mutable flag is given.
            lock (_activities)
            {
                var key = (intent.Component, requestCode);
                if (_activities.TryGetValue(key, out var existing))
                {
                    if (flags.HasFlag(PendingIntentFlags.UpdateCurrent))
                        existing.Intent = intent;
                    return existing;
                }
                return _activities[key] = new PendingIntent(intent);
            }
        }
    }

    public class Notification : Java.Lang.Object
    {
        public Bundle Extras { get; } = new Bundle();
        public string ChannelId { get; internal set; }
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public int SmallIcon { get; internal set; }
        public int Color { get; internal set; }
        public NotificationDefaults Defaults { get; internal set; }
        public bool AutoCancel { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }

        public abstract class Style : Java.Lang.Object
        {
        }

        public class BigTextStyle : Style
        {
            public string Text { get; private set; }

            public BigTextStyle BigText(string cs)
            {
                Text = cs;
                return this;
            }
        }

        public class Builder : Java.Lang.Object
        {
            readonly Notification _notification = new Notification();

            public Builder(Context context)
            {
            }

            public Builder(Context context, string channelId)
            {
                _notification.ChannelId = channelId;
            }

            public Builder SetSmallIcon(int icon) { _notification.SmallIcon = icon; return this; }
            public Builder SetColor(int argb) { _notification.Color = argb; return this; }
            public Builder SetContentTitle(string title) { _notification.Title = title; _notification.Extras.PutString("android.title", title); return this; }
            public Builder SetContentText(string text) { _notification.Text = text; _notification.Extras.PutString("android.text", text); return this; }
            public Builder SetAutoCancel(bool autoCancel) { _notification.AutoCancel = autoCancel; return this; }
            public Builder SetContentIntent(PendingIntent intent) { _notification.ContentIntent = intent; return this; }
            public Builder SetStyle(Style style) { if (style is BigTextStyle big) _notification.Extras.PutString("android.bigText", big.Text); return this; }
            public Builder SetDefaults(NotificationDefaults defaults) { _notification.Defaults = defaults; return this; }

            public Notification Build() => _notification;
        }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
    }

    /// <summary>The phone's notifications: what is posted stays active until it is opened.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        internal static NotificationManager Instance { get; } = new NotificationManager();

        readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();
        readonly List<Android.Service.Notification.StatusBarNotification> _active = new List<Android.Service.Notification.StatusBarNotification>();

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (_channels)
                _channels[channel.Id] = channel;
        }

        /// <summary>
        /// Shows the notification, replacing one with the same id; from API level 26 a post to a
        /// channel that was never created is dropped.
        /// </summary>
        public void Notify(int id, Notification notification)
        {
            if (Android.Host.Phone.SdkInt >= (int)BuildVersionCodes.O)
                lock (_channels)
                    if (notification.ChannelId == null || !_channels.ContainsKey(notification.ChannelId))
                        return;
            lock (_active)
            {
                _active.RemoveAll(n => n.Id == id);
                _active.Add(new Android.Service.Notification.StatusBarNotification(id, notification));
            }
        }

        public Android.Service.Notification.StatusBarNotification[] GetActiveNotifications()
        {
            lock (_active)
                return _active.ToArray();
        }

        /// <summary>Removes a notification, as tapping an auto-cancel one does.</summary>
        public void Cancel(int id)
        {
            lock (_active)
                _active.RemoveAll(n => n.Id == id);
        }
    }
}

namespace Android.Service.Notification
{
    public class StatusBarNotification : Java.Lang.Object
    {
        public StatusBarNotification(int id, Android.App.Notification notification)
        {
            Id = id;
            Notification = notification;
        }

        public int Id { get; }
        public Android.App.Notification Notification { get; }
    }
}
