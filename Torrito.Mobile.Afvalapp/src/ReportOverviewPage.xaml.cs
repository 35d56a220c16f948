/*
 * Code-behind for a Xamarin.Forms content page whose layout is defined in XAML and compiled at
 * build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Torrito.Mobile.Afvalapp.Models;
using Torrito.Mobile.Afvalapp.Behaviors;

namespace Torrito.Mobile.Afvalapp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportOverviewPage : ContentPage
    {
        public ReportOverviewPage()
        {
            // Builds the page from its XAML; named elements stay unset until this call runs.
            InitializeComponent();
        }
    }
}
