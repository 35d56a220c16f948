/*
 * Xamarin.Forms page code-behind; its layout comes from XAML compiled at build time.
 */
using Torrito.Mobile.Afvalapp.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torrito.Mobile.Afvalapp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WasteItemDetailPage : ContentPage
    {
        public WasteItemDetailPage()
        {
            // Builds the XAML-declared controls, so they exist only after this call.
            InitializeComponent();
        }
    }
}
