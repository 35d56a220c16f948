/*
 * User report in the shape that goes to and from JSON. Display helpers are marked JsonIgnore so
 * they stay out of the payload. Coordinates travel as strings and are turned into doubles through
 * LocationHelper on every read. The date, state and remarks getters format values for display
 * using App.Language and the localized AppResources strings.
 */
using System;
using Torrito.Mobile.Afvalapp.Resx;
using Newtonsoft.Json;
using Torrito.Mobile.Afvalapp.Helpers;
using System.Globalization;

namespace Torrito.Mobile.Afvalapp.Models
{
	public class UserReport
	{
		public long Id { get; set; }

		public DateTime DateCreated { get; set; }

		public UserReportStatus ReportState { get; set; }

		public string ReporterAddress { get; set; }

		public string ReporterObjectCode { get; set; }

		public string ReporterSubjectCode { get; set; }

		public long CityId { get; set; }

		public string InstallationId { get; set; }

		public bool HasPhoto { get; set; }

		public string Photo { get; set; }

		public string PhotoMimeType { get; set; }

		public string WasteDisposalCode { get; set; }

		public string XCoordinate { get; set; }

		public string YCoordinate { get; set; }

		public string ReportGpsAddress { get; set; }

		public string ReportRemarks { get; set; }

		public string DeviceLanguage { get; set; }

		public string ClosedPushNotificationMessage { get; set; }

		public DateTime? ClosedPushNotificationDate { get; set; }

		public string UserReportCategoryName { get; set; }

		/// <summary>
		/// Checks only the message, not ClosedPushNotificationDate.
		/// </summary>
		[JsonIgnore]
		public bool HasClosedPushNotificationMessage => !string.IsNullOrEmpty(this.ClosedPushNotificationMessage);

		[JsonIgnore]
		public double XCoordinateValue => LocationHelper.ConvertLatLongStringToDouble(this.XCoordinate);

		[JsonIgnore]
		public double YCoordinateValue => LocationHelper.ConvertLatLongStringToDouble(this.YCoordinate);

		/// <summary>
		/// An X value below 0.01, including zero or any negative value, counts as no location. The
		/// Y value is never checked.
		/// </summary>
		[JsonIgnore]
		public bool HasLocation => !(this.XCoordinateValue < 0.01);

		public long UserReportCategoryId { get; set; }

		[JsonIgnore]
		public string PrettyCreateDate
		{
			// App.Language must be a valid culture name, because it builds the CultureInfo.
			// "en-US" gets "weekday, month day, year". Every other language gets "weekday day
			// month year" with names from its own culture.
			get
			{
				var culture = new CultureInfo(App.Language);
				var createDate = this.DateCreated;

				// check for en-us culture format 
				if (App.Language.Equals("en-US")) return createDate.ToString("ddd, MMMM dd, yyyy", culture);

				return createDate.ToString("ddd dd MMMM yyyy", culture);
			}
		}

		[JsonIgnore]
		public string PrettyState
		{
			get
			{
				switch (this.ReportState)
				{
					case UserReportStatus.Reported:
						return AppResources.UserReportStatusReported;
					case UserReportStatus.Pending:
						return AppResources.UserReportStatusPending;
					case UserReportStatus.Completed:
						return AppResources.UserReportStatusCompleted;
				}

				// Any status other than the three handled ones gives an empty string.
				return string.Empty;
			}
		}

		[JsonIgnore]
		public string PrettyRemarks
		{
			get
			{
				if (!string.IsNullOrEmpty(this.ReportRemarks))
					return this.ReportRemarks;
				else
					return "(" + AppResources.NoDescription + ")";
			}
		}

		/// <summary>
		/// Uses the same test as PrettyRemarks, so both agree on when the placeholder text appears.
		/// </summary>
		[JsonIgnore]
		public bool HasRemarks => !string.IsNullOrEmpty(this.ReportRemarks);
	}
}
