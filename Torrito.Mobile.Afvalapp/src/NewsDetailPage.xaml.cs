/*
 * Hosts news content in a web view and sends web and mailto links to the device's external apps
 * through the ILauncher service instead of loading them in the page. Any other URL is left alone
 * and loads in the view.
 */
using Torrito.Mobile.Afvalapp.Interfaces;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torrito.Mobile.Afvalapp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsDetailPage : ContentPage
    {
        public NewsDetailPage()
        {
            // Must run first, because it creates the webView field that the handler below attaches
            // to.
            InitializeComponent();

            webView.Navigating += (s, e) =>
            {
                // The ordinal "http" prefix also matches https links.
                if (e.Url.StartsWith("http", StringComparison.Ordinal))
                {
                    // Open link outside the app
                    try
                    {
                        var uri = new Uri(e.Url);
                        DependencyService.Get<ILauncher>().OpenAsync(uri);
                    }
                    catch { }

                    // Set after the try block, so the link is blocked inside the page even when
                    // parsing or launching throws.
                    e.Cancel = true;
                }

                // Open mailto: in email app
                if (e.Url.StartsWith("mailto"))
                {
                    // Like the http branch, a malformed address is swallowed.
                    try
                    {
                        DependencyService.Get<ILauncher>().OpenAsync(new Uri(e.Url));
                    }
                    catch { }
                    e.Cancel = true;
                }
            };
        }
    }
}
