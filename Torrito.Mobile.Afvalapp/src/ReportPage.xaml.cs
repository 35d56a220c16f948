/*
 * Page whose hardware back button cancels the report on its ReportPageModel binding context
 * instead of navigating; without that model, default back handling applies.
 */
using Torrito.Mobile.Afvalapp.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torrito.Mobile.Afvalapp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportPage : ContentPage
    {
        public ReportPage()
        {
            InitializeComponent();
        }
        protected override bool OnBackButtonPressed()
        {
            if (BindingContext is ReportPageModel model)
            {
                model?.CancelReport();
                // Returning true marks the press handled, so the page is not popped.
                return true;
            }

            return base.OnBackButtonPressed();
        }
    }
}
