/*
 * Read-only view model for one submitted report, handed in at Init. Its properties forward the
 * report's fields and fall back to null or false when there is no report. It also derives a
 * cleaned address, a photo URL and a map position. When the report has a location, Init sends
 * ReportDetailLocationSet through MessagingCenter after storing the report, so a listener can read
 * ReportLocation straight away.
 */
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Models;
using Microsoft.AppCenter.Analytics;
using System.Collections.Generic;
using Xamarin.Forms;
using Position = Xamarin.Forms.Maps.Position;

namespace Torrito.Mobile.Afvalapp
{
    public class ReportDetailPageModel : BasePageModel
    {
        private UserReport report;

        public override void Init(object initData)
        {
            base.Init(initData);

            if (initData == null)
            {
                return;
            }

            // Input of another type leaves report null; every property then returns its fallback
            // value.
            report = initData as UserReport;

			if(report != null)
			{
                Analytics.TrackEvent(LogKeys.ReportDetailOpened,
                          new Dictionary<string, string> { { "Report", report.Id.ToString() }, { "RegionKey", Torrito.Mobile.Afvalapp.Helpers.Settings.RegionKey } });
            }

            if (report != null && report.HasLocation)
            {
                // This is sent only after report is assigned, so a subscriber that reads
                // ReportLocation gets the report's coordinates rather than (0,0).
                MessagingCenter.Send(this, MessageKeys.ReportDetailLocationSet);
            }
        }

        public string PrettyLocationName
        {
            get
            {
                if (!HasLocationAddress)
                {
                    return null;
                }

                var address = report.ReportGpsAddress;

                // Each English or Dutch placeholder is replaced by a space, and the result is not
                // trimmed. For example, "Unknown street 12 Springfield" becomes "  12
                // Springfield".
                foreach (var unknown in new[] { "Unknown street", "Unknown house number", "Onbekende straat", "Onbekend huisnummer" })
                {
                    address = address.Replace(unknown, " ");
                }

                return address;
            }
        }

        public bool HasImage
        {
            get
            {
                return report != null && report.HasPhoto;
            }
        }

        public string PrettyStatus
        {
            get
            {
                return report?.PrettyState;
            }
        }

        public string ClosedPushNotificationMessage
        {
            get
            {
                return report?.ClosedPushNotificationMessage;
            }
        }

        public bool HasClosedPushNotificationMessage
        {
            get
            {
                return report?.HasClosedPushNotificationMessage ?? false;
            }
        }

        public string PrettyRemarks
        {
            get
            {
                return report?.PrettyRemarks;
            }
        }

        public string City
        {
            get
            {
                // Returns the whole, unfiltered GPS address string, without the placeholder
                // removal that PrettyLocationName applies.
                return report?.ReportGpsAddress;
            }
        }

        public string ReportCategoryName
        {
            get
            {
                return report?.UserReportCategoryName;
            }
        }

        public string ReportDate
        {
            get
            {
                return report?.PrettyCreateDate;
            }
        }

        public string ImageURL
        {
            get
            {
                if (report == null)
                {
                    return null;
                }

                // The URL combines the global ObjectCode and SubjectCode settings with the report
                // Id; it is built even when the report has no photo, so views should check
                // HasImage.
                return RegionalApi.GetUserReportPhotoURL(Settings.ObjectCode, Settings.SubjectCode, report.Id);
            }
        }

        public bool HasLocation
        {
            get
            {
                return report != null && report.HasLocation;
            }
        }

        public bool HasLocationAddress
        {
            get
            {
                // An address only counts when the report has a location and a non-empty address
                // string.
                return report != null && report.HasLocation && !string.IsNullOrEmpty(report.ReportGpsAddress);
            }
        }

        public Position ReportLocation
        {
            get
            {
                if (!HasLocation)
                {
                    // Without a location the position is (0,0).
                    return new Position(0, 0);
                }

                // Position takes latitude first, so YCoordinateValue is the latitude and
                // XCoordinateValue the longitude.
                return new Position(report.YCoordinateValue, report.XCoordinateValue);
            }
        }
    }
}
