/*
 * Xamarin.Forms page built from its compiled XAML, which clears the tips list's selection each
 * time the page leaves the screen.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torrito.Mobile.Afvalapp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TipsPage : ContentPage
    {
        public TipsPage()
        {
            InitializeComponent();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // This way, no tip is still highlighted when the page is shown again.
            ListViewTips.SelectedItem = null;
        }
    }
}
