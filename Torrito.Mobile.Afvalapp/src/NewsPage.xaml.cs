/*
 * Builds the XAML-defined news page and clears the news list's selection whenever the page is
 * hidden.
 */
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
    public partial class NewsPage : ContentPage
    {
        public NewsPage()
        {
            InitializeComponent();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Without this, the list would still show the last selected item as selected when the
            // page reappears.
            ListViewNews.SelectedItem = null;
        }
    }
}
