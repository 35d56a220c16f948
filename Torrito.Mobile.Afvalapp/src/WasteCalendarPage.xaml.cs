using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torrito.Mobile.Afvalapp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WasteCalendarPage : ContentPage
    {
        public WasteCalendarPage()
        {
            InitializeComponent();

            // The page model reports its items when it appears and after each load; the list then
            // shows the first pickup on or after the selected date.
            MessagingCenter.Subscribe<WasteCalendarPageModel>(this, MessageKeys.WasteCalendarItemFound, (sender) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var found = sender.Items.FirstOrDefault(x => x.PickupDate >= sender.SelectedDate);
                    if (found != null)
                        ListViewWasteCalendar.ScrollTo(found, ScrollToPosition.Start, false);
                });
            });
        }
    }
}
