/*
 * Shows one tip passed in at navigation: Init copies its title, wraps its HTML content with 15
 * pixels of padding on every side for the web view, and logs an analytics event with the title and
 * region. With no data it shows an error alert and leaves both properties unset.
 */
using System;
using Microsoft.AppCenter.Analytics;
using Plugin.Connectivity;
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Models;
using Torrito.Mobile.Afvalapp.Resx;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
    public class TipDetailPageModel : BasePageModel
    {
        private string _Title;
        private HtmlWebViewSource _Content;

        public string Title
        {
            get => _Title;
            set
            {
                // The comparison is ordinal, so a change in letter case alone still raises
                // PropertyChanged.
                if (string.Equals(_Title, value, StringComparison.Ordinal)) return;
                _Title = value;
                RaisePropertyChanged();
            }
        }

        public HtmlWebViewSource Content
        {
            get => _Content;
            set
            {
                if (Equals(_Content, value)) return;
                _Content = value;
                RaisePropertyChanged();
            }
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            if (initData == null)
            {
                MessagingUtils.SendErrorAlert(AppResources.CouldntLoadTip);
                return;
            }

            var tip = initData as Tip;
            Title = tip.Title;
            // The web view content is built from the tip's ContentHtml, while the title comes from
            // its Title.
            Content = CreateHtmlSource(tip.ContentHtml, "padding: 15px;");
            
            Analytics.TrackEvent(LogKeys.TipDetailOpened, new System.Collections.Generic.Dictionary<string, string>
            {
                { "Title", tip.Title },
                { "RegionKey", Settings.RegionKey }
            });
        }
    }
}
