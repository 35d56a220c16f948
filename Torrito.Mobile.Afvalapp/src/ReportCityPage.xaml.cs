/*
 * Code-behind for a Xamarin.Forms content page whose XAML is compiled at build time.
 */
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torrito.Mobile.Afvalapp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportCityPage : ContentPage
    {
        public ReportCityPage()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
