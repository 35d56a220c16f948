/*
 * Base page model for the app's pages. It exposes connectivity, loading, data and force-reload
 * flags as bindable properties, and subscribes to app-wide messages. While a page is visible, a
 * connectivity message refreshes IsConnected and calls the virtual SetVisibility, which subclasses
 * override to recompute their own state. It also offers helpers that invalidate cached waste data,
 * wrap HTML in a styled web source, and toggle the platform network activity indicator.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using Plugin.Connectivity;
using FreshMvvm;
using FormsToolkit;
using Akavache;
using Torrito.Mobile.Afvalapp.Interfaces;

namespace Torrito.Mobile.Afvalapp
{
    public class BasePageModel : FreshBasePageModel
    {
        private bool isConnected;
        private bool forceReload;
        /// <summary>
        /// Starts as true; subclasses that load content set it to false until data arrives.
        /// </summary>
        private bool hasData = true;
        private bool isLoading;

        public bool HasData
        {
            get { return hasData; }
            set
            {
                if (hasData == value) return;
                hasData = value;
                RaisePropertyChanged(nameof(HasData));
            }
        }

        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                if (isLoading == value) return;
                isLoading = value;
                RaisePropertyChanged(nameof(IsLoading));
            }
        }

        public bool IsConnected
        {
            get { return isConnected; }
            set
            {
                if (isConnected == value) return;
                isConnected = value;
                RaisePropertyChanged(nameof(IsConnected));
            }
        }

        public bool ForceReload
        {
            get { return forceReload; }
            set
            {
                if (forceReload == value) return;
                forceReload = value;
                RaisePropertyChanged(nameof(ForceReload));
            }
        }

        public BasePageModel()
        {
            IsConnected = CrossConnectivity.Current.IsConnected;
        }
        
        public override void Init(object initData)
        {
            base.Init(initData);
            // Set up in Init rather than on appearing. This handler only ever sets ForceReload to
            // true.
            MessagingService.Current.Subscribe(MessageKeys.ForceReloadItems, c =>
            {
                ForceReload = true;
            });
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // Added on each appearance and removed on each disappearance, so connectivity changes
            // reach only a visible page.
            MessagingService.Current.Subscribe(MessageKeys.ConnectivityChanged, c =>
            {
                IsConnected = CrossConnectivity.Current.IsConnected;
                SetVisibility();
            });
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);
            MessagingService.Current.Unsubscribe(MessageKeys.ConnectivityChanged);
        }

        /// <summary>
        /// The default does nothing and returns a completed task.
        /// </summary>
        public virtual Task SetVisibility() { return Task.FromResult(0); }

        /// <summary>
        /// Removes only these three keys from the local machine cache, so the next reads of them
        /// must fetch again.
        /// </summary>
        public virtual void ClearCache()
        {
            var cache = BlobCache.LocalMachine;

            cache.Invalidate("wasteCalendar");
            cache.Invalidate("wasteCollections");
            cache.Invalidate("wasteDisposals");
        }

        /// <summary>
        /// Puts a viewport tag and a style block in front of the given HTML. Braces are doubled so
        /// that interpolation leaves literal CSS braces. The padding argument is raw CSS, inserted
        /// as it is. BaseUrl comes from the platform, so the relative font path resolves against
        /// it.
        /// </summary>
        protected HtmlWebViewSource CreateHtmlSource(string html, string padding = "padding: 15px;")
        {
            var source = new HtmlWebViewSource();
            var backgroundColorHex = GetBackgroundColorHex();
            source.Html = $"<meta name='viewport' content='width=device-width,initial-scale=1,maximum-scale=1'/> <style type=\"text/css\">@font-face {{ font-family: Roboto; src: url('Fonts/Roboto-Regular.ttf') }}body {{ font-family: Roboto; font-size: medium; {padding} background-color: {backgroundColorHex}; }}a > img {{ width: 100%; }}img {{ max-width: 100%; }}</style>{html}";
            source.BaseUrl = DependencyService.Get<IBaseUrl>().Get();
            return source;
        }

        private string GetBackgroundColorHex()
        {
            try
            {
                // Color channels run from 0 to 1 and are scaled to 0–255. For example, R=1, G=0.5,
                // B=0 gives 255, 128 (Convert.ToInt32 rounds 127.5 to even), 0, which becomes
                // "#FF8000".
                var backgroundColor = (Color) Application.Current.Resources["BackgroundColor"];
                int r = Convert.ToInt32(backgroundColor.R * 255);
                int g = Convert.ToInt32(backgroundColor.G * 255);
                int b = Convert.ToInt32(backgroundColor.B * 255);
                
                return $"#{r:X2}{g:X2}{b:X2}";
            }
            catch (Exception)
            {
                // Used when the resource is missing or is not a Color.
                return "#000";
            }
        }

        /// <summary>
        /// Resolved again on each access and may be null, which is why both helpers check it.
        /// </summary>
        public INetworkConnection NetworkActivityIndicator { get { return DependencyService.Get<INetworkConnection>(); } }

        protected void ShowNetworkActivityIndicator()
        {
            if (NetworkActivityIndicator != null)
                NetworkActivityIndicator.IsBusy = true;
        }
        protected void HideNetworkActivityIndicator()
        {
            if (NetworkActivityIndicator != null)
                NetworkActivityIndicator.IsBusy = false;
        }
    }
}
