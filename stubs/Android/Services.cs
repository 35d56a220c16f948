// Stand-in for AndroidX.Core, Google Guava futures, Google Play services and Firebase messaging as the app's Android head calls them.
using System;
using Android.Content;

namespace Google.Common.Util.Concurrent
{
    public interface IListenableFuture : Java.Util.Concurrent.IFuture
    {
        void AddListener(Java.Lang.IRunnable listener, Java.Util.Concurrent.IExecutor executor);
    }
}

namespace AndroidX.Core.Content
{
    public static class PackageManagerCompat
    {
        class DoneFuture : Java.Lang.Object, Google.Common.Util.Concurrent.IListenableFuture
        {
            readonly int _value;

            public DoneFuture(int value)
            {
                _value = value;
            }

            public Java.Lang.Object Get() => new Java.Lang.Object(_value);

            public void AddListener(Java.Lang.IRunnable listener, Java.Util.Concurrent.IExecutor executor) => executor.Execute(listener);
        }

        /// <summary>
        /// The unused-app restrictions in force: 5 where the phone hibernates unused apps from API
        /// level 31, 4 on API level 30, 2 where they are switched off, 1 below API level 30.
        /// </summary>
        public static Google.Common.Util.Concurrent.IListenableFuture GetUnusedAppRestrictionsStatus(Context context)
        {
            var sdk = Android.Host.Phone.SdkInt;
            // Below API level 30 this always gives 1, where AndroidX can also report restrictions
            // backported to older phones.
            int status = sdk < 30 ? 1 : !Android.Host.Phone.HibernatesUnusedApps ? 2 : sdk >= 31 ? 5 : 4;
            return new DoneFuture(status);
        }
    }

    public static class IntentCompat
    {
        public static Intent CreateManageUnusedAppRestrictionsIntent(Context context, string packageName)
        {
            // This is the same action at every API level here; AndroidX opens the app's details
            // settings from API level 31 and uses other actions below level 30.
            return new Intent("android.intent.action.AUTO_REVOKE_PERMISSIONS", Android.Net.Uri.Parse("package:" + packageName));
        }
    }

    public static class ContextCompat
    {
        class MainExecutor : Java.Lang.Object, Java.Util.Concurrent.IExecutor
        {
            public void Execute(Java.Lang.IRunnable command) => Android.Host.Phone.PostToMainThread(command.Run);
        }

        public static Java.Util.Concurrent.IExecutor GetMainExecutor(Context context) => new MainExecutor();
    }
}

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Context context)
        {
            // Only these two results are possible here; Play services can also report other
            // states, such as an update being required or the service being disabled.
            return Android.Host.Phone.HasPlayServices ? ConnectionResult.Success : ConnectionResult.ServiceMissing;
        }
    }
}

namespace Firebase.Messaging
{
    using System.Collections.Generic;

    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnNewToken(string token)
        {
        }

        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }
    }

    public class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage(IDictionary<string, string> data)
        {
            Data = data;
        }

        public IDictionary<string, string> Data { get; }
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        /// <summary>The token the phone's Play services hold for the app.</summary>
        public string Token => Android.Host.Phone.FirebaseToken;
    }
}
