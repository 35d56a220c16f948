/*
 * Xamarin.Forms page whose whole layout comes from its XAML markup.
 */
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
    public partial class PickWasteTypePage : ContentPage
    {
        public PickWasteTypePage()
        {
            // Builds the XAML-declared controls before any of them are used.
            InitializeComponent();
        }
    }
}
