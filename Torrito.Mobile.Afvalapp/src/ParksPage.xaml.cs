/*
 * Content page whose title comes from the app's resources; leaving the page clears the list view's
 * selection.
 */
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
    public partial class ParksPage : ContentPage
    {
        public ParksPage()
        {
            InitializeComponent();

            Title = App.Instance.GetResource("TitleParksPage");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // A ListView raises no new selection event for an item that is already selected, so
            // clearing it lets the same row be picked again.
            ListViewParks.SelectedItem = null;
        }
    }
}
