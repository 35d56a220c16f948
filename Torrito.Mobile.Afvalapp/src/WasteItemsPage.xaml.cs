/*
 * Code-behind for a XAML page that builds its controls from compiled markup and clears the list
 * selection whenever the page is hidden.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Torrito.Mobile.Afvalapp.Models;
using Torrito.Mobile.Afvalapp.Helpers;

namespace Torrito.Mobile.Afvalapp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WasteItemsPage : ContentPage
    {
        public WasteItemsPage()
        {
            InitializeComponent();
           
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Clearing the selection means the row shows unselected on return, and tapping it
            // again counts as a new selection.
            ListViewWasteItems.SelectedItem = null;
        }
    }
}
