/*
 * Keeps the page's web view on its own content by handing web and mailto links to the platform
 * launcher from DependencyService and cancelling the in-view navigation.
 */
using System;
using Xamarin.Forms;
using Torrito.Mobile.Afvalapp.Interfaces;

namespace Torrito.Mobile.Afvalapp
{
    public partial class RecycleItemDetailPage : ContentPage
    {
        public RecycleItemDetailPage()
        {
            InitializeComponent();
            // Attached after InitializeComponent, which creates webView.
            webView.Navigating += (s, e) =>
            {
                // The ordinal prefix test matches both http and https.
                if (e.Url.StartsWith("http", StringComparison.Ordinal))
                {
                    try
                    {
                        var uriResult = new Uri(e.Url);
                        DependencyService.Get<ILauncher>().OpenAsync(uriResult);
                    }
                    catch { } // don't error if uri is invalid and launcher fails

                    // Cancels even when launching throws, so the view never loads the link itself.
                    e.Cancel = true;
                }

                // Like http links, an invalid mailto Uri is swallowed.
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
