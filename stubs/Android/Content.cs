// Stand-in for Android.Content of Mono.Android: contexts, intents, the package manager and the system configuration.
using System;
using System.Collections.Generic;
using Android.Content.PM;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { ClearTop = 0x04000000, NewTask = 0x10000000 }

    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";

        public PackageManager PackageManager { get; } = new PackageManager();

        public string PackageName => Android.Host.Phone.PackageName;

        public Java.Lang.Object GetSystemService(string name)
        {
            // Any name other than NotificationService gives null in this stub; Android returns a
            // service for each of its known service names.
            return name == NotificationService ? Android.App.NotificationManager.Instance : null;
        }

        /// <summary>Hands the intent to the phone, which opens what it names.</summary>
        public virtual void StartActivity(Intent intent)
        {
            Android.Host.Phone.StartActivity(intent);
        }
    }

    public class ContextWrapper : Context
    {
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        readonly Dictionary<string, string> _extras = new Dictionary<string, string>();

        public Intent(Context packageContext, Type type)
        {
            // The context is ignored here; in Android it supplies the package that, with the
            // class, names the component to start.
            Component = type;
        }

        public Intent(string action, Android.Net.Uri uri = null)
        {
            Action = action;
            Data = uri;
        }

        /// <summary>The activity class the intent starts, for an explicit intent.</summary>
        public Type Component { get; }
        public string Action { get; }
        public Android.Net.Uri Data { get; }
        public ActivityFlags Flags { get; private set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            _extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => _extras.TryGetValue(name, out var value) ? value : null;

        public void RemoveExtra(string name) => _extras.Remove(name);
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum PackageInfoFlags { MatchDefaultOnly = 0x00010000 }

    public enum LaunchMode { Multiple = 0, SingleTop = 1 }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
    }

    public class ResolveInfo : Java.Lang.Object
    {
    }

    public class PackageManager : Java.Lang.Object
    {
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            // The package name and flags are ignored, and every name gets the phone's version,
            // where Android throws NameNotFoundException for a package that is not installed.
            return new PackageInfo { VersionName = Android.Host.Phone.VersionName };
        }

        /// <summary>One activity for a view intent whose scheme the phone has an app for.</summary>
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
        {
            var scheme = intent.Data?.Scheme;
            // Only the data's scheme is checked, and at most one match comes back; Android matches
            // the action and other intent filters too, and lists every activity that handles the
            // intent.
            return scheme != null && Android.Host.Phone.ViewableSchemes.Contains(scheme)
                ? new List<ResolveInfo> { new ResolveInfo() }
                : new List<ResolveInfo>();
        }
    }
}

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
        public Configuration(Configuration o)
        {
            FontScale = o.FontScale;
            DensityDpi = o.DensityDpi;
        }

        internal Configuration(float fontScale, int densityDpi)
        {
            FontScale = fontScale;
            DensityDpi = densityDpi;
        }

        public float FontScale { get; }
        public int DensityDpi { get; }
    }

    public class Resources : Java.Lang.Object
    {
        public static Resources System { get; } = new Resources();

        /// <summary>The phone's font scale and screen density.</summary>
        public Configuration Configuration => new Configuration(Android.Host.Phone.FontScale, Android.Host.Phone.DensityDpi);
    }
}
