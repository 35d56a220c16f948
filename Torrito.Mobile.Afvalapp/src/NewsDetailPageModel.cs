/*
 * Prepares a news item's detail view. Init takes the News passed as navigation data, logs the
 * opening with its title and region key, and renders the date, title and HTML body into a web view
 * source. A null payload shows an error alert instead.
 */
using Torrito.Mobile.Afvalapp.Helpers;
using System;
using System.Reactive.Linq;
using Akavache;
using Microsoft.AppCenter.Analytics;
using Torrito.Mobile.Afvalapp.Models;
using Torrito.Mobile.Afvalapp.Resx;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
    public class NewsDetailPageModel : BasePageModel
    {
        private HtmlWebViewSource content;

        public HtmlWebViewSource Content
        {
            get => content;
            set
            {
                if (object.Equals(content, value)) return;
                content = value;
                RaisePropertyChanged();
            }
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            if(initData == null)
            {
                MessagingUtils.SendErrorAlert(AppResources.CouldntLoadNews);
                return;
            }

            var newsDetail = initData as News;


            Analytics.TrackEvent(LogKeys.NewsDetailOpened, new System.Collections.Generic.Dictionary<string, string> {{"Title", newsDetail.Title}, {"RegionKey", Settings.RegionKey}});
            // The date paragraph comes before the title, and the heading's negative top margin
            // pulls the title up against that line; the whole block gets 15px padding.
            Content = CreateHtmlSource($"<p>{FormatDate(newsDetail.StartDate)}</p><h2 style=\"margin-top:-10px\">{newsDetail.Title}</h2>{newsDetail.ContentHtml}", "padding: 15px;");
        }

        private object FormatDate(DateTime startDate)
        {
            // Today's date is built at midnight. The comparisons below are exact, so a StartDate
            // matches Today or Tomorrow only when its time of day is zero.
            var today = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            var cultureInfo = new System.Globalization.CultureInfo(App.Language);

            if (startDate == today)
            {
                return AppResources.Today;
            }

            if (startDate == today.AddDays(1))
            {
                return AppResources.Tomorrow;
            }

            // Any other date uses the long date pattern "D" of App.Language's culture.
            return startDate.ToString("D", cultureInfo);
        }
    }
}
