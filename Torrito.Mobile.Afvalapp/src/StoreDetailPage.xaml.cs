/*
 * Routes web and mail links tapped in the page's web view to the platform launcher, and keeps the
 * web view on its own content.
 */
using Torrito.Mobile.Afvalapp.Interfaces;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
	public partial class StoreDetailPage : ContentPage
	{
	    public StoreDetailPage()
		{
            InitializeComponent();
	        webView.Navigating += (s, e) =>
	        {
	            // The "http" prefix also matches "https"; links with other schemes are not
	            // cancelled and load in the web view.
	            if (e.Url.StartsWith("http", System.StringComparison.Ordinal))
	            {
	                try
	                {
	                    var uri = new System.Uri(e.Url);
	                    // OpenAsync is not awaited, so the catch covers only synchronous failures,
	                    // such as a malformed URL.
	                    DependencyService.Get<ILauncher>().OpenAsync(uri);
	                }
	                catch 
	                {
	                    // Ignore
	                }

	                // This is set even when launching failed, so the link never loads in the web
	                // view.
	                e.Cancel = true;
	            }
	            if (e.Url.StartsWith("mailto"))
	            {
	                try
	                {
	                    DependencyService.Get<ILauncher>().OpenAsync(new System.Uri(e.Url));
	                }
	                catch { }
	                e.Cancel = true;
	            }
	        };
		}
    }
}
