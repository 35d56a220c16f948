/*
 * Xamarin.Forms page whose only behaviour is loading its XAML layout, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torrito.Mobile.Afvalapp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickDayTypePage : ContentPage
    {
        public PickDayTypePage()
        {
            InitializeComponent();
        }
    }
}
