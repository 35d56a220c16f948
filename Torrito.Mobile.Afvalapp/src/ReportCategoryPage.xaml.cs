/*
 * Defines a Xamarin.Forms content page whose layout comes from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torrito.Mobile.Afvalapp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportCategoryPage : ContentPage
    {
        public ReportCategoryPage()
        {
            // Must run first, since it creates the controls declared in XAML.
            InitializeComponent();
        }
    }
}
