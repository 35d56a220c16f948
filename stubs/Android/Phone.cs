// Stand-in seam of the Android platform: what the platform reads from the phone it runs on (set by stubs/Device).
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Host
{
    public static class Phone
    {
        /// <summary>Runs an action on the phone's main thread.</summary>
        public static Action<Action> PostToMainThread { get; set; } = action => action();

        public static Func<bool> IsMainThread { get; set; } = () => true;

        public static int SdkInt { get; set; } = 33;
        public static string Locale { get; set; } = "nl_NL";
        public static string Manufacturer { get; set; } = "Google";
        public static float FontScale { get; set; } = 1f;
        public static int DensityDpi { get; set; } = 420;
        /// <summary>The folder of the app's own files.</summary>
        public static string FilesDir { get; set; } = System.IO.Path.GetTempPath();

        public static string PackageName { get; set; } = "";
        public static string VersionName { get; set; } = "";

        /// <summary>Whether Google Play services are on the phone.</summary>
        public static bool HasPlayServices { get; set; } = true;

        /// <summary>Whether the phone hibernates the app's permissions when it goes unused.</summary>
        public static bool HibernatesUnusedApps { get; set; } = true;

        /// <summary>The Firebase token the phone's Play services hold for the app.</summary>
        public static string FirebaseToken { get; set; }

        /// <summary>URI schemes the phone has an app for.</summary>
        public static HashSet<string> ViewableSchemes { get; } = new HashSet<string> { "http", "https", "mailto", "tel" };

        /// <summary>Raised with each intent an app starts: the phone opens it.</summary>
        public static event Action<Intent> ActivityStarted;

        internal static void StartActivity(Intent intent) => ActivityStarted?.Invoke(intent);
    }
}
