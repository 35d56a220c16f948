/*
 * Drives resident reports end to end through a Session: the reports overview and a report's
 * detail, the new-report form with its checks and its sending, and the container map used to pick
 * a location. Some tests put reports or container changes straight into the BackEnd before or
 * during the run. Others stop the server or delete the photo file to force a failure. After that
 * the test checks what the app shows and what reached BackEnd.Reports. The form flow needs an
 * order: pick a category, then Next, then Yes, then fill in location, photo and remarks, then
 * send.
 */
using System;
using System.IO;
using System.Linq;
using Server;
using Xunit;
using AppResources = Torrito.Mobile.Afvalapp.Resx.AppResources;
using static Torrito.Mobile.Afvalapp.Tests.Session;

namespace Torrito.Mobile.Afvalapp.Tests
{
    public class ReportTests
    {
        /// <summary>
        /// These bytes are written to the photo file and put on the server, and the sent report's
        /// photo is compared with them after it has been decoded from Base64.
        /// </summary>
        static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC");

        [Fact]
        public void MyReportsListTheResidentsReportsAndADetailShowsItsPhotoAndMap()
        {
            using var session = new Session();
            // Gate is taken while changing the back end's lists, because the running server reads
            // them on its own request threads. The report is added before SetUp so the app's first
            // load already sees it.
            lock (session.BackEnd.Gate)
                session.BackEnd.Reports.Add(new UserReport
                {
                    Id = 5, DateCreated = DateTime.Now.AddDays(-3), ReportState = Server.UserReportStatus.Completed, ReporterObjectCode = "OBJ1001",
                    ReporterSubjectCode = "SUB2001", CityId = 101, UserReportCategoryId = 1, ReportRemarks = "Glas op de stoep",
                    ClosedPushNotificationMessage = "Opgeruimd", HasPhoto = true, Photo = Convert.ToBase64String(Png), PhotoMimeType = "image/png",
                    XCoordinate = "5.98", YCoordinate = "50.888", ReportGpsAddress = "Akerstraat 12, Heerlen"
                });
            session.SetUp(card: "12345");

            var reports = session.Send("menu", "tap " + AppResources.Reports);
            // Overview rows read "category | status | closing message | remarks". Category 1 shows
            // as Zwerfafval and Completed shows as UserReportStatusCompleted.
            Assert.Contains("Zwerfafval | " + AppResources.UserReportStatusCompleted + " | Opgeruimd | Glas op de stoep", reports);

            var detail = session.Send("tap Glas op de stoep");
            Assert.StartsWith(Title(AppResources.TitleReportDetailPage), detail);
            // The photo URL is ApiUrl plus the reporter object code, the subject code and the
            // report id: OBJ1001, SUB2001 and 5.
            Assert.Contains("image: " + session.ApiUrl + "/regional/api/v1/userreports/photo/OBJ1001/SUB2001/5", detail);
            // The map shows YCoordinate first and XCoordinate second, so "5.98" and "50.888"
            // appear as "@ 50.888, 5.98".
            Assert.Contains("@ 50.888, 5.98", detail);
        }

        [Fact]
        public void AReportWithCategoryLocationPhotoAndRemarksIsSentAndListed()
        {
            using var session = new Session();
            var photo = Path.Combine(session.DataFolder, "photo.png");
            session.SetUp(card: "12345");
            File.WriteAllBytes(photo, Png);
            session.Send("menu", "tap " + AppResources.Reports, "tap " + AppResources.NewReportOverview);
            var form = session.Send("tap Zwerfafval", "tap " + AppResources.Next, "tap " + AppResources.Yes);
            Assert.StartsWith(Title("Zwerfafval"), form);

            // Sending the empty form reports all three missing parts in one alert.
            var missing = session.Send("tap " + AppResources.SendButton);
            Assert.Contains(AppResources.SelectLocationAlert, missing);
            Assert.Contains(AppResources.SelectPhotoAlert, missing);
            Assert.Contains(AppResources.FillInRemarkAlert, missing);

            // OK dismisses the alert. On the location map, marker 2 is picked and saved.
            session.Send("tap OK", "tap " + AppResources.Location, "marker 2", "tap " + AppResources.Save);
            // The photo command sets which file the camera returns. The Photo and TakePhoto taps
            // then attach it to the form.
            session.Send("photo " + photo, "tap " + AppResources.Photo, "tap " + AppResources.TakePhotoActionSheetLabel);
            // The remarks go into field 1. A successful send returns to the reports list.
            var reports = session.Send("type 1 Zakken naast de container", "tap " + AppResources.SendButton);

            Assert.StartsWith(Title(AppResources.Reports), reports);
            Assert.Contains("Zwerfafval | " + AppResources.UserReportStatusReported + " | Zakken naast de container", reports);
            var sent = session.BackEnd.Reports.Single();
            Assert.Equal(1, sent.UserReportCategoryId);
            // Marker 2 is the container with code HLN-002, and its code travels with the report.
            Assert.Equal("HLN-002", sent.WasteDisposalCode);
            Assert.Equal(Png, Convert.FromBase64String(sent.Photo));
            // The city comes from the resident's address at the default postcode, not from the
            // form.
            Assert.Equal(101, sent.CityId);
        }

        [Fact]
        public void TheLocationMapKeepsTheContainersWhenTheServerFailsAsItOpensAgain()
        {
            using var session = new Session();
            session.SetUp(card: "12345");
            session.Send("menu", "tap " + AppResources.Reports, "tap " + AppResources.NewReportOverview, "tap Zwerfafval", "tap " + AppResources.Next);
            // Opening the location map and going back loads the containers and caches them.
            session.Send("tap " + AppResources.Yes, "tap " + AppResources.Location, "back");
            session.StopServer();

            var location = session.Send("tap " + AppResources.Location);

            Assert.StartsWith(Title(AppResources.SelectLocation), location);
            Assert.Contains("Containers Schinkelplein", location);
        }

        [Fact]
        public void APhotoThatCanNoLongerBeReadFailsTheSendAndTheFormCanBeSentAgain()
        {
            using var session = new Session();
            var photo = Path.Combine(session.DataFolder, "photo.png");
            session.SetUp(card: "12345");
            File.WriteAllBytes(photo, Png);
            session.Send("menu", "tap " + AppResources.Reports, "tap " + AppResources.NewReportOverview, "tap Zwerfafval", "tap " + AppResources.Next, "tap " + AppResources.Yes);
            session.Send("tap " + AppResources.Location, "marker 2", "tap " + AppResources.Save);
            session.Send("photo " + photo, "tap " + AppResources.Photo, "tap " + AppResources.TakePhotoActionSheetLabel);
            // The file is deleted after it was attached, so reading it fails only when the form is
            // sent.
            File.Delete(photo);

            var failed = session.Send("type 1 Zakken naast de container", "tap " + AppResources.SendButton);
            Assert.Contains(AppResources.SendReportError, failed);
            // Nothing reached the server, so a retry cannot make a duplicate.
            Assert.Empty(session.BackEnd.Reports);

            File.WriteAllBytes(photo, Png);
            // Ok dismisses the error and leaves the form filled in, so sending again needs no new
            // input.
            Assert.StartsWith(Title("Zwerfafval"), session.Send("tap Ok"));
            Assert.StartsWith(Title(AppResources.Reports), session.Send("tap " + AppResources.SendButton));
            Assert.Single(session.BackEnd.Reports);
        }

        [Fact]
        public void APinPickedAfterTheContainersReloadedCarriesTheirCurrentCode()
        {
            using var session = new Session();
            var photo = Path.Combine(session.DataFolder, "photo.png");
            session.SetUp(card: "12345");
            File.WriteAllBytes(photo, Png);
            session.Send("menu", "tap " + AppResources.Reports, "tap " + AppResources.NewReportOverview, "tap Zwerfafval", "tap " + AppResources.Next, "tap " + AppResources.Yes);
            session.Send("tap " + AppResources.Location, "back");
            // The container code changes on the server after the app has already cached the list
            // with HLN-002.
            lock (session.BackEnd.Gate)
                session.BackEnd.WasteDisposals.Single(d => d.Code == "HLN-002").Code = "HLN-020";

            // Reopening the location map reloads the containers, so marker 2 now carries HLN-020.
            session.Send("tap " + AppResources.Location, "marker 2", "tap " + AppResources.Save);
            session.Send("photo " + photo, "tap " + AppResources.Photo, "tap " + AppResources.TakePhotoActionSheetLabel);
            session.Send("type 1 Zakken naast de container", "tap " + AppResources.SendButton);

            Assert.Equal("HLN-020", session.BackEnd.Reports.Single().WasteDisposalCode);
        }

        [Fact]
        public void MyReportsOpenedOfflineStillShowTheReportsLoadedBefore()
        {
            using var session = new Session();
            lock (session.BackEnd.Gate)
                session.BackEnd.Reports.Add(new UserReport
                {
                    Id = 5, DateCreated = DateTime.Now.AddDays(-3), ReportState = Server.UserReportStatus.Reported, ReporterObjectCode = "OBJ1001",
                    ReporterSubjectCode = "SUB2001", CityId = 101, UserReportCategoryId = 1, ReportRemarks = "Glas op de stoep"
                });
            session.SetUp(card: "12345");
            Assert.Contains("Glas op de stoep", session.Send("menu", "tap " + AppResources.Reports));

            // Offline cuts the connection, and OK dismisses the alert this brings up. The reports
            // are then opened from the home page's CheckMyReports button.
            var offline = session.Send("menu", "tap " + AppResources.MenuHome, "offline", "tap OK", "tap " + AppResources.CheckMyReports);

            Assert.StartsWith(Title(AppResources.Reports), offline);
            Assert.Contains("Glas op de stoep", offline);
        }

        [Fact]
        public void TheNoReportsHintShowsUntilTheFirstReportIsSent()
        {
            using var session = new Session();
            var photo = Path.Combine(session.DataFolder, "photo.png");
            session.SetUp(card: "12345");
            File.WriteAllBytes(photo, Png);
            // With no reports on the server, the overview shows the hint text instead of rows.
            Assert.Contains(AppResources.NoReportsInReportOverviewText, session.Send("menu", "tap " + AppResources.Reports));

            session.Send("tap " + AppResources.NewReportOverview, "tap Zwerfafval", "tap " + AppResources.Next, "tap " + AppResources.Yes);
            session.Send("tap " + AppResources.Location, "marker 2", "tap " + AppResources.Save);
            session.Send("photo " + photo, "tap " + AppResources.Photo, "tap " + AppResources.TakePhotoActionSheetLabel);
            var reports = session.Send("type 1 Zakken naast de container", "tap " + AppResources.SendButton);

            Assert.Contains("Zwerfafval | " + AppResources.UserReportStatusReported, reports);
            Assert.DoesNotContain(AppResources.NoReportsInReportOverviewText, reports);
        }

        [Fact]
        public void ReportingIsOfferedOnlyWhereTheMunicipalityHasReportCategories()
        {
            using var session = new Session();
            // SetUp takes postcode, house number, card and addition in that order. At this address
            // neither the dashboard nor the menu offers reports.
            var dashboard = session.SetUp("6301GH", "7", "34567", "B");
            Assert.DoesNotContain(AppResources.ReportsCapital, dashboard);
            Assert.DoesNotContain(AppResources.Reports.ToUpper(), session.Send("menu"));

            // In settings, fields 1 to 3 are postcode, house number and card. Saving a new address
            // switches the municipality.
            session.Send("tap " + AppResources.MenuHome, "tap Settings", "type 1 6461CD", "type 2 5", "type 3 23456");
            Assert.Contains(AppResources.ReportsCapital, session.Send("tap " + AppResources.Save));
            Assert.Contains(AppResources.Reports.ToUpper(), session.Send("menu"));
        }
    }
}
