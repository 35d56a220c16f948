/*
 * Xamarin.Forms content view whose layout is defined in XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torrito.Mobile.Afvalapp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PushConfiguringView : ContentView
    {
        public PushConfiguringView()
        {
            // Builds the XAML-defined children; they don't exist before this call.
            InitializeComponent();
        }
    }
}
