/*
 * Code-behind for a page whose XAML markup is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace Torrito.Mobile.Afvalapp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WasteDisposalLegendPage
    {
        public WasteDisposalLegendPage()
        {
            // Builds the page's controls from its XAML.
            InitializeComponent();
        }
    }
}
