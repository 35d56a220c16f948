// Stand-in for Microsoft.AppCenter with Analytics and Crashes: it keeps what it was given and sends nothing.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static string AppSecret { get; private set; }

        public static void Start(string appSecret, params Type[] services)
        {
            AppSecret = appSecret;
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        public static List<string> Events { get; } = new List<string>();

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            lock (Events)
                Events.Add(name);
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        /// <summary>Raised with each error tracked, so the phone can show it in its log.</summary>
        public static event Action<Exception> ErrorTracked;

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            ErrorTracked?.Invoke(exception);
        }
    }
}
