/*
 * Shows the about page in a web view and sends any http, https or mailto link it tries to follow
 * to the platform launcher instead of loading it in place.
 */
using System;
using Torrito.Mobile.Afvalapp.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torrito.Mobile.Afvalapp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            InitializeComponent();
            webView.Navigating += (s, e) =>
            {
                // The "http" prefix also matches "https" links.
                if (e.Url.StartsWith("http", StringComparison.Ordinal))
                {
                    try
                    {
                        var uri = new Uri(e.Url);
                        DependencyService.Get<ILauncher>().OpenAsync(uri);
                    }
                    catch
                    {
                    }

                    // Navigation is cancelled even when parsing the URL or launching it threw, so
                    // the web view keeps its content.
                    e.Cancel = true;
                }

                if (e.Url.StartsWith("mailto"))
                {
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
