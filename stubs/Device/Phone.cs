// Stand-in for the phone the app runs on: it starts the app's launcher activity, owns its main thread, shows its screens as text and takes the user's commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Xml.Linq;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Firebase.Messaging;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Maps.Android;
using Xamarin.Forms.Platform.Android;
using Application = Xamarin.Forms.Application;
using HostPhone = Android.Host.Phone;

namespace Handset
{
    public sealed class Phone : IDisposable
    {
        readonly MainThread _main = new MainThread();
        readonly IDictionary<string, string> _settings;
        readonly string _data;
        readonly List<string> _opened = new List<string>();
        readonly List<string> _crashes = new List<string>();
        readonly ConditionalWeakTable<Map, MapRenderer> _renderers = new ConditionalWeakTable<Map, MapRenderer>();
        readonly Assembly _head;
        readonly Type _launcher;
        readonly Dictionary<int, string> _drawables;
        List<Page> _visible = new List<Page>();
        Activity _activity;

        public Phone(IDictionary<string, string> settings)
        {
            _settings = settings;
            _data = Path.GetFullPath(Setting("data", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".torrito-phone")));
            Directory.CreateDirectory(_data);

            _head = Assembly.Load(Setting("app", "Torrito.Mobile.Afvalapp.Droid"));
            _launcher = _head.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            _drawables = _head.GetTypes().Where(t => t.Name == "Drawable" && t.DeclaringType?.Name == "Resource")
                .SelectMany(t => t.GetFields()).ToDictionary(f => (int)f.GetRawConstantValue(), f => f.Name);

            SetLocale(Setting("locale", "nl_NL"));
            HostPhone.SdkInt = int.Parse(Setting("apiLevel", "33"), CultureInfo.InvariantCulture);
            HostPhone.Manufacturer = Setting("manufacturer", "Google");
            HostPhone.FontScale = float.Parse(Setting("fontScale", "1"), CultureInfo.InvariantCulture);
            HostPhone.HasPlayServices = Setting("playServices", "yes") == "yes";
            HostPhone.HibernatesUnusedApps = Setting("hibernation", "yes") == "yes";
            HostPhone.PostToMainThread = _main.Enqueue;
            HostPhone.IsMainThread = () => _main.IsCurrent;
            HostPhone.ActivityStarted += intent => _opened.Add(intent.Data?.ToString() ?? intent.Action);
            Plugin.DeviceInfo.CrossDeviceInfo.Current.Model = Setting("model", "Pixel 7");
            Plugin.Settings.CrossSettings.FilePath = Path.Combine(_data, "settings.json");
            HostPhone.FilesDir = Directory.CreateDirectory(Path.Combine(_data, "files")).FullName;
            var gps = Setting("gps", "");
            if (gps.Length > 0)
                SetPosition(gps.Split(','));

            var manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml")).Root;
            XNamespace android = "http://schemas.android.com/apk/res/android";
            HostPhone.PackageName = (string)manifest.Attribute("package");
            HostPhone.VersionName = (string)manifest.Attribute(android + "versionName");
            HostPhone.FirebaseToken = ReadState().FirebaseToken;

            _main.Crashed += e => _crashes.Add(e.GetBaseException().GetType().Name + ": " + e.GetBaseException().Message);
            _main.Crashed += e => Log("crash " + e);
            Android.Util.Log.Written += Log;
            Microsoft.AppCenter.Crashes.Crashes.ErrorTracked += e => Log("tracked " + e);
        }

        string Setting(string name, string fallback)
        {
            if (_settings.TryGetValue(name, out var value) && value != null)
                return value;
            return Environment.GetEnvironmentVariable("TORRITO_PHONE_" + name.ToUpperInvariant()) ?? fallback;
        }

        void Log(string line)
        {
            lock (_crashes)
                File.AppendAllText(Path.Combine(_data, "log.txt"), DateTime.Now.ToString("HH:mm:ss.fff ") + line + Environment.NewLine);
        }

        class State
        {
            public string FirebaseToken { get; set; }
        }

        State ReadState()
        {
            var path = Path.Combine(_data, "phone.json");
            return File.Exists(path) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(path)) : new State();
        }

        static void SetLocale(string locale)
        {
            HostPhone.Locale = locale;
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo(locale.Replace('_', '-'));
        }

        static void SetPosition(string[] latitudeLongitude)
        {
            Plugin.Geolocator.CrossGeolocator.Current.Position = new Plugin.Geolocator.Abstractions.Position(
                double.Parse(latitudeLongitude[0], CultureInfo.InvariantCulture), double.Parse(latitudeLongitude[1], CultureInfo.InvariantCulture));
        }

        /// <summary>Starts the app as the launcher does; on its first start Firebase hands it a token.</summary>
        public string Start()
        {
            _main.Invoke(() => Launch(new Intent(Android.App.Application.Context, _launcher)));
            if (HostPhone.FirebaseToken == null)
            {
                Settle();
                NewToken();
            }
            return Settle();
        }

        /// <summary>Firebase gives the app a new token, as on its first start or when it renews it.</summary>
        void NewToken()
        {
            // The token is two GUIDs in hex, 64 characters in all, not an FCM registration token.
            var token = HostPhone.FirebaseToken = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
            File.WriteAllText(Path.Combine(_data, "phone.json"), JsonConvert.SerializeObject(new State { FirebaseToken = token }));
            // As with Firebase, OnNewToken runs off the main thread, here on a pool thread, but
            // the caller blocks until the service returns.
            Task.Run(() => MessagingService().OnNewToken(token)).Wait();
        }

        /// <summary>
        /// Launching replaces the one activity this phone keeps, and the previous one is dropped
        /// with no call made to it, unlike Android, which keeps a back stack and pauses or destroys
        /// the activities it covers.
        /// </summary>
        int Launch(Intent intent)
        {
            _activity = (Activity)Activator.CreateInstance(_launcher);
            _activity.PerformCreate(intent, null);
            return 0;
        }

        FirebaseMessagingService MessagingService() =>
            (FirebaseMessagingService)Activator.CreateInstance(_head.GetTypes().First(t => typeof(FirebaseMessagingService).IsAssignableFrom(t)));

        /// <summary>Runs the app until it is idle, as the renderers lay out what it shows, then gives the screen.</summary>
        string Settle()
        {
            for (var pass = 0; pass < 10; pass++)
            {
                _main.WaitIdle();
                if (!_main.Invoke(Layout))
                    break;
            }
            return _main.Invoke(() =>
            {
                var text = BuildScreen().ToString();
                foreach (var opened in _opened)
                    text += Environment.NewLine + "» opened " + opened;
                foreach (var crash in _crashes)
                    text += Environment.NewLine + "! crash " + crash;
                _opened.Clear();
                _crashes.Clear();
                return text;
            });
        }

        Screen BuildScreen()
        {
            var screen = new Screen(map => _renderers.TryGetValue(map, out var renderer) ? renderer.NativeMap : null, _drawables);
            screen.Build(Application.Current);
            return screen;
        }

        /// <summary>
        /// Tells pages that came into view or left it, and gives each map on screen its renderer;
        /// true when anything changed.
        /// </summary>
        bool Layout()
        {
            var changed = false;
            var app = Application.Current;
            var visible = new List<Page>();
            var page = app?.MainPage?.Navigation.ModalStack.LastOrDefault() ?? app?.MainPage;
            while (page != null)
            {
                visible.Add(page);
                page = page is NavigationPage navigation ? navigation.CurrentPage
                    : page is FlyoutPage flyout ? flyout.Detail
                    : page is TabbedPage tabbed ? tabbed.CurrentPage : null;
            }
            foreach (var gone in _visible.Where(p => !visible.Contains(p)).Reverse().ToList())
            {
                gone.SendDisappearing();
                changed = true;
            }
            foreach (var shown in visible.Where(p => !_visible.Contains(p)).ToList())
            {
                shown.SendAppearing();
                changed = true;
            }
            _visible = visible;

            foreach (var map in BuildScreen().Maps)
            {
                if (_renderers.TryGetValue(map, out _))
                    continue;
                // Only maps get a renderer here, so only they have native views; Xamarin.Forms on
                // Android gives every visual element one.
                var renderer = (MapRenderer)Activator.CreateInstance(Registrar.Registered.GetHandlerTypeForObject(map), Android.App.Application.Context);
                renderer.SetElement(map);
                _renderers.Add(map, renderer);
                changed = true;
            }
            return changed;
        }

        /// <summary>Carries out one command of the phone's user and gives the screen after it.</summary>
        public string Send(string command)
        {
            var words = command.Trim().Split(' ', 2);
            var verb = words[0].ToLowerInvariant();
            var rest = words.Length > 1 ? words[1].Trim() : "";
            string problem = null;
            switch (verb)
            {
                case "notifications":
                    return Settle() + Environment.NewLine + Notifications();
                case "push":
                    Push(rest);
                    break;
                case "token":
                    NewToken();
                    break;
                case "offline":
                case "online":
                    _main.Invoke(() => { Plugin.Connectivity.CrossConnectivity.Current.SetConnected(verb == "online"); return 0; });
                    break;
                case "gps":
                    SetPosition(rest.Split(' ', StringSplitOptions.RemoveEmptyEntries));
                    break;
                case "photo":
                    Plugin.Media.CrossMedia.Current.NextPhotoPath = Path.GetFullPath(rest);
                    break;
                case "locale":
                    SetLocale(rest);
                    // Android handles a locale change as a configuration change and recreates the
                    // activity with its saved state; here the new instance starts from the old
                    // intent alone.
                    _main.Invoke(() => Launch(_activity.Intent));
                    break;
                default:
                    problem = _main.Invoke(() => OnScreen(verb, rest));
                    break;
            }
            var screen = Settle();
            return problem == null ? screen : "? " + problem + Environment.NewLine + screen;
        }

        /// <summary>A command on what the screen shows; gives what went wrong, or null.</summary>
        string OnScreen(string verb, string rest)
        {
            var screen = BuildScreen();
            var numbers = rest.Split(' ', 2);
            int.TryParse(numbers[0], out var n);
            switch (verb)
            {
                case "tap":
                    var tappable = screen.Lines.Where(l => l.Tap != null).ToList();
                    var line = tappable.FirstOrDefault(l => Plain(l.Text).Equals(rest, StringComparison.CurrentCultureIgnoreCase))
                        ?? tappable.FirstOrDefault(l => Screen.Matches(l.Text, rest));
                    if (line == null)
                        return "nothing to tap named " + rest;
                    line.Tap(rest);
                    return null;
                case "type":
                    if (n < 1 || n > screen.Inputs.Count)
                        return "no entry field " + numbers[0];
                    screen.Inputs[n - 1].Text = numbers.Length > 1 ? numbers[1] : "";
                    return null;
                case "toggle":
                    if (n < 1 || n > screen.Switches.Count)
                        return "no switch " + numbers[0];
                    screen.Switches[n - 1].IsToggled = !screen.Switches[n - 1].IsToggled;
                    return null;
                case "marker":
                    if (n < 1 || n > screen.Markers.Count)
                        return "no marker " + numbers[0];
                    screen.Markers[n - 1].Map.PerformMarkerClick(screen.Markers[n - 1].Marker);
                    return null;
                case "maptap":
                    var map = screen.Maps.Select(m => _renderers.TryGetValue(m, out var r) ? r.NativeMap : null).FirstOrDefault(m => m != null);
                    var position = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (map == null || position.Length != 2)
                        return "no map to tap";
                    map.PerformMapClick(new LatLng(double.Parse(position[0], CultureInfo.InvariantCulture), double.Parse(position[1], CultureInfo.InvariantCulture)));
                    return null;
                case "menu":
                    if (!(Application.Current?.MainPage is FlyoutPage flyout))
                        return "no menu";
                    flyout.IsPresented = true;
                    return null;
                case "back":
                    Back();
                    return null;
                case "open":
                    return Open(n);
                default:
                    return "unknown command " + verb;
            }
        }

        static string Plain(string text) => text.Trim().TrimStart('0', '1', '2', '3', '4', '5', '6', '7', '8', '9').TrimStart('.', ' ').Trim('[', ']');

        /// <summary>Android's back button: a modal page first, else the main page's navigation or menu.</summary>
        static void Back()
        {
            var app = Application.Current;
            var modal = app?.MainPage?.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                    app.MainPage.Navigation.PopModalAsync();
                return;
            }
            // The result is not used, so the app stays open when no page handles back, whereas
            // Xamarin.Forms on Android passes an unhandled back press to the activity, which then
            // finishes.
            app?.MainPage?.SendBackButtonPressed();
        }

        /// <summary>A Firebase data message with msg and, when given, param reaches the app's messaging service.</summary>
        void Push(string rest)
        {
            string text = rest, parameter = null;
            if (rest.StartsWith("\"", StringComparison.Ordinal) && rest.IndexOf('"', 1) > 0)
            {
                text = rest.Substring(1, rest.IndexOf('"', 1) - 1);
                parameter = rest.Substring(rest.IndexOf('"', 1) + 1).Trim();
            }
            else if (rest.Contains(' '))
            {
                text = rest.Substring(0, rest.IndexOf(' '));
                parameter = rest.Substring(rest.IndexOf(' ') + 1).Trim();
            }
            var data = new Dictionary<string, string> { ["msg"] = text };
            if (!string.IsNullOrEmpty(parameter))
                data["param"] = parameter;
            // The service is waited for on a pool thread, and the message carries only msg and,
            // when given, param in its data.
            Task.Run(() => MessagingService().OnMessageReceived(new RemoteMessage(data))).Wait();
        }

        static NotificationManager Manager =>
            (NotificationManager)Android.App.Application.Context.GetSystemService(Context.NotificationService);

        static string Notifications()
        {
            var active = Manager.GetActiveNotifications();
            if (active.Length == 0)
                return "(no notifications)";
            return string.Join(Environment.NewLine, active.Select((n, i) =>
                (i + 1) + ". " + n.Notification.Title + ": " + n.Notification.Text + " [" + n.Notification.ChannelId + "]"));
        }

        /// <summary>Tapping notification N sends its intent to the activity, which gets it as a new intent when it is single-top.</summary>
        string Open(int n)
        {
            var active = Manager.GetActiveNotifications();
            if (n < 1 || n > active.Length)
                return "no notification " + n;
            var notification = active[n - 1];
            if (notification.Notification.AutoCancel)
                Manager.Cancel(notification.Id);
            var intent = notification.Notification.ContentIntent?.Intent;
            if (intent == null)
                return null;
            // Android delivers a single-top intent as a new intent only when the activity is on
            // top of its task; here it does so whenever the launcher is single-top and the intent
            // names it, since this phone keeps just one activity.
            if (_launcher.GetCustomAttribute<ActivityAttribute>().LaunchMode == Android.Content.PM.LaunchMode.SingleTop && intent.Component == _launcher)
                _activity.PerformNewIntent(intent);
            else
                Launch(intent);
            return null;
        }

        public void Dispose()
        {
            _main.Dispose();
        }
    }
}
