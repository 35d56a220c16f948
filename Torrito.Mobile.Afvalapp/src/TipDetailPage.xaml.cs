/*
 * Stops the page's web view from loading web and mail links and hands those URLs to a platform
 * launcher obtained through DependencyService.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torrito.Mobile.Afvalapp
{
    public partial class TipDetailPage : ContentPage
    {
        public TipDetailPage()
        {
            InitializeComponent();

            // Runs before each navigation; setting e.Cancel keeps the web view on its current
            // content.
            webView.Navigating += (s, e) =>
            {
                //Check if link is external
                if (e.Url.StartsWith("http", StringComparison.Ordinal))
                {
                    // If it's an external link, open 
                    // in browser
                    try
                    {
                        Uri uri = new Uri(e.Url);
                        DependencyService.Get<Interfaces.ILauncher>().OpenAsync(uri);
                    }
                    catch
                    {
                        // If error, continue as normal
                    }
                    // Cancels even when Uri parsing or launching throws, so http and https URLs
                    // never load inside the web view.
                    e.Cancel = true;
                }

                if (e.Url.StartsWith("mailto"))
                {
                    try
                    {
                        DependencyService.Get<Interfaces.ILauncher>().OpenAsync(new Uri(e.Url));
                    }
                    catch { }
                    // Mailto links are cancelled the same way after the launch attempt.
                    e.Cancel = true;

                }
            };
        }
    }
}
