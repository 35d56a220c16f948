/*
 * Code-behind for a Xamarin.Forms page whose layout is declared in XAML and compiled at build
 * time.
 */
using Torrito.Mobile.Afvalapp.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torrito.Mobile.Afvalapp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WasteCollectionDetailPage : ContentPage
    {
        public WasteCollectionDetailPage()
        {
            // Builds the controls declared in XAML; they cannot be used before this call.
            InitializeComponent();
        }
    }
}
