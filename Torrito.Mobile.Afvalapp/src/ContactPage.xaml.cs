/*
 * Hands web and mail links from the page's web view to a platform launcher obtained through
 * DependencyService, and cancels the in-page navigation. Other URLs load in the web view as usual.
 */
using System;

using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
    public partial class ContactPage : ContentPage
    {
        public ContactPage()
        {
            InitializeComponent();

            // The handler is attached after InitializeComponent, because that call creates webView
            // from the XAML.
            webView.Navigating += (s, e) =>
            {
                // An ordinal prefix check, so "https" links also match.
                if (e.Url.StartsWith("http", StringComparison.Ordinal))
                {
                    try
                    {
                        var uri = new Uri(e.Url);
                        DependencyService.Get<Interfaces.ILauncher>().OpenAsync(uri);
                    }
                    catch
                    {
                    }
                    // Navigation is cancelled even when the launch threw, so a link never opens
                    // inside the web view.
                    e.Cancel = true;
                }

                // Like the http branch, a malformed mailto URL is swallowed.
                if (e.Url.StartsWith("mailto"))
                {
                    try
                    {
                        DependencyService.Get<Interfaces.ILauncher>().OpenAsync(new Uri(e.Url));
                    }
                    catch { }
                    e.Cancel = true;
                }
            };
        }
    }
}
