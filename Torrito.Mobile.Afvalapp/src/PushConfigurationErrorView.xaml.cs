/*
 * A Xamarin.Forms content view whose layout is loaded from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torrito.Mobile.Afvalapp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PushConfigurationErrorView : ContentView
    {
        public PushConfigurationErrorView()
        {
            // Creates the child elements declared in the paired XAML.
            InitializeComponent();
        }
    }
}
