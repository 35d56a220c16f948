/*
 * Xamarin.Forms page whose content is built from its paired XAML markup.
 */
using Xamarin.Forms;

using Torrito.Mobile.Afvalapp.Models;

namespace Torrito.Mobile.Afvalapp
{
    public partial class AdditionPage : ContentPage
    {
        public AdditionPage()
        {
            InitializeComponent();
        }
    }
}
