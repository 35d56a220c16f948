/*
 * Xamarin.Forms page that loads its XAML layout when constructed and clears the stores list
 * selection whenever it leaves the screen.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FormsToolkit;
using Torrito.Mobile.Afvalapp.Helpers;

namespace Torrito.Mobile.Afvalapp
{
    public partial class StoresPage : ContentPage
    {
        public StoresPage()
        {
            InitializeComponent();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Clearing the selection here means no store row is still highlighted when the page is
            // shown again.
            ListViewStores.SelectedItem = null;
        }

    }
}
