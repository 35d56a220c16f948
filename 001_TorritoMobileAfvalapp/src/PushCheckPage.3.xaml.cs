using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
    public partial class PushCheckPage : ContentPage
    {
        
    }
}
