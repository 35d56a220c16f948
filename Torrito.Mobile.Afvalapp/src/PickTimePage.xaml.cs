/*
 * Xamarin.Forms page code-behind; its constructor only loads the XAML layout.
 */
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
    public partial class PickTimePage : ContentPage
    {
        public PickTimePage()
        {
            // Builds the controls declared in the paired XAML markup.
            InitializeComponent();
        }
    }
}
