/*
 * Code-behind for a Xamarin.Forms page whose content comes entirely from its paired XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Page = Xamarin.Forms.Page;


namespace Torrito.Mobile.Afvalapp
{
    public partial class AboutAppPage : ContentPage
    {
        public AboutAppPage()
        {
            // Loads the XAML markup; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
