/*
 * Xamarin.Forms page whose content is built from its paired XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torrito.Mobile.Afvalapp
{
    public partial class PushCheckPage : ContentPage
    {
        public PushCheckPage ()
        {
            // Builds the XAML-defined elements; runs before anything else uses them.
            InitializeComponent();
        }
    }
}
