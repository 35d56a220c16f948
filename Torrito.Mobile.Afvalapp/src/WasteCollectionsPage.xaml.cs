/*
 * Builds the page from its XAML and clears the list's selection whenever the page leaves view.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Torrito.Mobile.Afvalapp
{
	public partial class WasteCollectionsPage 
	{
		public WasteCollectionsPage()
		{
			InitializeComponent();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			// Without this, the last chosen row stays highlighted when the page is shown again.
			ListViewWasteCollections.SelectedItem = null;
		}
	}
}
