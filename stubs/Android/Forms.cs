// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init with a headless platform whose main thread is the phone's, the app activity, and the renderer bases the app's head builds on.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

[assembly: Dependency(typeof(Xamarin.Forms.Platform.Android.ResourcesProvider))]
[assembly: ExportRenderer(typeof(Label), typeof(LabelRenderer))]
[assembly: ExportRenderer(typeof(TableView), typeof(TableViewRenderer))]

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices();
            Device.SetIdiom(TargetIdiom.Phone);
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }
    }

    class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();

        public bool IsInvokeRequired => !global::Android.Host.Phone.IsMainThread();

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always light here; Xamarin.Forms reads the phone's night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => global::Android.Host.Phone.PostToMainThread(action);

        public Ticker CreateTicker() => new StoppedTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            var hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        /// <summary>
        /// Newer names such as Title, Body or Caption all get 14 here, and the element type and
        /// useOldSizes are ignored, unlike Xamarin.Forms, which gives those names their own sizes.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                default: return 14;
            }
        }

        /// <summary>
        /// Every name gives Color.Default in this stub, with no lookup of Android's named colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            return await Http.GetStreamAsync(uri, cancellationToken);
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppFiles();

        public void OpenUriAction(Uri uri)
        {
            global::Android.App.Application.Context.StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(uri.OriginalString)));
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            // A thread-pool timer ticks at a fixed rate and posts each tick to the main thread, so
            // ticks can queue while a callback runs. Xamarin.Forms schedules the next tick on the
            // main looper only after the callback has returned true.
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        public void QuitApplication()
        {
        }

        /// <summary>
        /// Every view measures as 0 by 0 here; Xamarin.Forms measures the native view against the
        /// constraints.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));

        /// <summary>Nothing animates on a screen that is printed as text.</summary>
        class StoppedTicker : Ticker
        {
            protected override void EnableTimer()
            {
            }

            protected override void DisableTimer()
            {
            }
        }
    }

    /// <summary>The app's own files folder on the phone.</summary>
    class AppFiles : IIsolatedStorageFile
    {
        static string Full(string path) => Path.Combine(global::Android.Host.Phone.FilesDir, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(Full(path), mode, access));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
    }

    public class ResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// An empty dictionary here, so none of the Device.Styles entries that Xamarin.Forms
        /// supplies, such as TitleStyle, are defined.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        /// <summary>Shows the app and starts it, as the activity's first start does.</summary>
        protected void LoadApplication(Application application)
        {
            Application.SetCurrentApplication(application ?? throw new ArgumentNullException(nameof(application)));
            application.SendStart();
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self)
        {
            var argb = ((int)(self.A * 255) << 24) | ((int)(self.R * 255) << 16) | ((int)(self.G * 255) << 8) | (int)(self.B * 255);
            return new global::Android.Graphics.Color(argb);
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement NewElement { get; }
        public TElement OldElement { get; }
    }

    public class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup where TElement : VisualElement
    {
        public VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        /// <summary>Gives the renderer the element it draws, as the page renderer does.</summary>
        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            Element = (TElement)element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }
    }

    public class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
        }
    }

    public class LabelRenderer : ViewRenderer<Label, global::Android.Widget.TextView>
    {
        public LabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
                return;
            if (Control == null)
                SetNativeControl(new global::Android.Widget.TextView(Context));
            // The label's text and size are copied once. Later property changes, colors, alignment
            // and formatted text are not followed here, unlike the Xamarin.Forms renderer.
            Control.Text = e.NewElement.Text;
            Control.SetTextSize(global::Android.Util.ComplexUnitType.Sp, (float)e.NewElement.FontSize);
        }
    }

    public abstract class CellAdapter : Java.Lang.Object
    {
        protected CellAdapter(Context context)
        {
            Context = context;
        }

        protected Context Context;

        public abstract global::Android.Views.View GetView(int position, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent);

        protected abstract Cell GetCellForPosition(int position);
    }

    /// <summary>The rows of a table: each section's title as a text cell, then its cells.</summary>
    public class TableViewModelRenderer : CellAdapter
    {
        readonly TableView _view;

        public TableViewModelRenderer(Context context, global::Android.Widget.ListView listView, TableView view) : base(context)
        {
            _view = view;
        }

        System.Collections.Generic.List<Cell> Rows()
        {
            var rows = new System.Collections.Generic.List<Cell>();
            foreach (var section in _view.Root)
            {
                rows.Add(new TextCell { Text = section.Title });
                rows.AddRange(section);
            }
            return rows;
        }

        public override global::Android.Views.View GetView(int position, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent)
        {
            var row = new global::Android.Widget.LinearLayout(Context);
            var content = new global::Android.Widget.LinearLayout(Context);
            var text = new global::Android.Widget.LinearLayout(Context);
            // Every row gets the same nest of layouts, and only a TextCell's text shows. Other
            // cells get a null text, and convertView is never reused, where Xamarin.Forms builds
            // each cell's own view.
            text.AddView(new global::Android.Widget.TextView(Context) { Text = (GetCellForPosition(position) as TextCell)?.Text });
            content.AddView(new global::Android.Views.View(Context));
            content.AddView(text);
            row.AddView(content);
            row.AddView(new global::Android.Views.View(Context));
            return row;
        }

        protected override Cell GetCellForPosition(int position) => Rows()[position];
    }

    public class TableViewRenderer : ViewRenderer<TableView, global::Android.Widget.ListView>
    {
        public TableViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TableView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
                return;
            if (Control == null)
                SetNativeControl(new global::Android.Widget.ListView(Context));
            // The adapter is made but not set on the list view here, unlike Xamarin.Forms, which
            // makes it the list's adapter.
            GetModelRenderer(Control, e.NewElement);
        }

        protected virtual TableViewModelRenderer GetModelRenderer(global::Android.Widget.ListView listView, TableView view)
        {
            return new TableViewModelRenderer(Context, listView, view);
        }
    }

    public abstract class PlatformEffect : PlatformEffect<global::Android.Views.ViewGroup, global::Android.Views.View>
    {
    }
}
