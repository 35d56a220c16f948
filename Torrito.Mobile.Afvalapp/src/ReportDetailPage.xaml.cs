/*
 * Builds, once per page, a small map centred on the report's location when the page model sends
 * the location-set message, and adds it to MapStackLayout. The subscription is keyed on a static
 * token shared by every instance, so only the newest page's handler receives the message.
 */
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace Torrito.Mobile.Afvalapp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportDetailPage : ContentPage
    {
        private NoScrollMap map;
        /// <summary>
        /// Static, so every instance subscribes under the same key.
        /// </summary>
        private static object subToken = new object();

        public ReportDetailPage()
        {
            InitializeComponent();

            // Perhaps I should do this via mvvm, but fine. Unsubscribing first on the shared static
            // token releases the previous page instead of stacking its handler.
            MessagingCenter.Unsubscribe<ReportDetailPageModel>(subToken, MessageKeys.ReportDetailLocationSet);
            MessagingCenter.Subscribe<ReportDetailPageModel>(subToken, MessageKeys.ReportDetailLocationSet, (sender) =>
            {

                Device.BeginInvokeOnMainThread(() => {
                    // A repeated message on the same page leaves the first map in place.
                    if (map == null)
                    {
                        // The span covers 0.2 km around the sender's ReportLocation.
                        map = new NoScrollMap(MapSpan.FromCenterAndRadius(sender.ReportLocation, Distance.FromKilometers(0.2)))
                        {
                            HeightRequest = 230,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                        };

                        MapStackLayout.Children.Add(map);

                        map.IsShowingUser = false;

                        // Only on iOS are scrolling and zooming switched off here.
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            map.HasScrollEnabled = false;
                            map.HasZoomEnabled = false;
                        }
                    }
                });
            });
        }
    }
}
