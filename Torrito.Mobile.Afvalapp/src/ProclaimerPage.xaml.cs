/*
 * Displays a XAML-defined page whose click handler opens a fixed web address through the ILauncher
 * implementation that DependencyService resolves.
 */
using System;
using Torrito.Mobile.Afvalapp.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Page = Xamarin.Forms.Page;

namespace Torrito.Mobile.Afvalapp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProclaimerPage : ContentPage
    {
        public ProclaimerPage()
        {
            InitializeComponent();
        }

        private async void OnWebsiteLinkClicked(object sender, EventArgs e)
        {
            // The handler is async void because event handlers return void; awaiting keeps the UI
            // thread free while the launcher opens the address.
            await DependencyService.Get<ILauncher>().OpenAsync(new Uri("https://www.waste-collector.example/over-ons/proclaimer"));
        }
    }
}
