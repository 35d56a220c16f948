/*
 * Checks single rules and failure branches. Some go through a Session: the settings checks, the
 * additions list going offline, the municipality question for reports, geocoding with the server
 * down, and how a list's selection is cleared. Others call converters, helpers and models
 * directly, without launching the app. The direct tests pin down exact mappings, such as a date to
 * its text, container types to an icon, and a coordinate string to a number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Torrito.Mobile.Afvalapp.Converters;
using Torrito.Mobile.Afvalapp.Droid;
using Torrito.Mobile.Afvalapp.Droid.Helpers;
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Resx;
using Xunit;
using static Torrito.Mobile.Afvalapp.Tests.Session;

namespace Torrito.Mobile.Afvalapp.Tests
{
    /// <summary>Rules, branches and error paths the jobs rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void ACardThatIsNoNumberOrNotTheAddressesAndNoDisclaimerAreEachReported()
        {
            using var session = new Session();
            session.Launch();

            // The postcode is typed in lower case and no zipcode error comes up. The card
            // "MP12345" is rejected as not a number, and skipping the toggle leaves the disclaimer
            // unaccepted.
            var alert = session.Send("type 1 6411ab", "type 2 12", "type 3 MP12345", "tap " + AppResources.Save);
            Assert.Contains(AppResources.ProclaimerNotAccepted, alert);
            Assert.Contains(AppResources.InvalidWasteCardNr, alert);
            Assert.DoesNotContain(AppResources.InvalidZipcode, alert);

            // With the disclaimer accepted and a numeric card that does not belong to the address,
            // only the combination error is left.
            var combination = session.Send("tap OK", "type 3 99999", "toggle 1", "tap " + AppResources.Save);
            Assert.Contains(AppResources.InvalidWasteCardCombo, combination);
            Assert.DoesNotContain(AppResources.ProclaimerNotAccepted, combination);
        }

        [Fact]
        public void AnAdditionListOpenedBeforeGoingOfflineSaysThereIsNoInternet()
        {
            using var session = new Session();
            session.Launch();
            var additions = session.Send("type 1 6411AB", "type 2 12", "tap " + AppResources.Addition);
            Assert.StartsWith(Title(AppResources.TitleAdditionPage), additions);

            // The additions list is already open when the connection drops, and OK dismisses the
            // first alert.
            var offline = session.Send("offline", "tap OK");

            Assert.Contains(AppResources.NoInternetTitle, offline);
            Assert.Contains(AppResources.NoInternetText, offline);
        }

        [Fact]
        public void SayingTheLocationIsNotInTheListedMunicipalitiesExplainsAndReturnsToTheReports()
        {
            using var session = new Session();
            session.SetUp(card: "12345");
            var overview = session.Send("menu", "tap " + AppResources.Reports);
            Assert.Contains("Zwerfafval, Volle container", overview);

            // Answering No to the question whether the location lies in the listed municipalities
            // leads to the explanation for that category.
            var alert = session.Send("tap " + AppResources.NewReportOverview, "tap Zwerfafval", "tap " + AppResources.Next, "tap " + AppResources.No);

            Assert.Contains(string.Format(AppResources.CategoryNotAvailableMessage, "Zwerfafval"), alert);
            Assert.StartsWith(Title(AppResources.Reports), session.Send("tap " + AppResources.Ok));
        }

        [Fact]
        public void ATapOnTheMapWhileTheGeocoderIsUnreachableLeavesTheAddressAsItWas()
        {
            using var session = new Session();
            session.SetUp(card: "12345");
            session.Send("menu", "tap " + AppResources.Reports, "tap " + AppResources.NewReportOverview, "tap Zwerfafval");
            var location = session.Send("tap " + AppResources.Next, "tap " + AppResources.Yes, "tap " + AppResources.Location);
            Assert.StartsWith(Title(AppResources.SelectLocation), location);

            session.StopServer();
            // Maptap taps the map at latitude 50.9 and longitude 5.9. With the back end stopped,
            // no address is found.
            var tapped = session.Send("maptap 50.9 5.9");

            Assert.Contains("Custom Location", tapped);
            Assert.DoesNotContain("Akerstraat", tapped);
        }

        [Fact]
        public void LeavingAListClearsItsSelectionWithoutOpeningAnything()
        {
            using var session = new Session();
            session.SetUp();
            session.Send("menu", "tap " + AppResources.MenuNews, "tap Nieuwe pmd-zakken");

            // Back from the detail returns to the news list and does not reopen the item still
            // selected there.
            var news = session.Send("back");

            Assert.StartsWith(Title(AppResources.TitleNewsPage), news);
            Assert.StartsWith(Title(AppResources.TitleNewsDetailPage), session.Send("tap Milieupark langer open"));
        }

        [Fact]
        public void DatesReadAsTodayTomorrowOrTheLongDateOfTheAppLanguage()
        {
            // The culture is set to Dutch for the thread. The expected texts then follow it, even
            // though the converter is given InvariantCulture.
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("nl-NL");
            var converter = new DateToTextConverter();
            string Text(DateTime date) => (string)converter.Convert(date, typeof(string), null, CultureInfo.InvariantCulture);

            // Any time on the current day reads as Today, here 9:00.
            Assert.Equal(AppResources.Today, Text(DateTime.Today.AddHours(9)));
            Assert.Equal(AppResources.Tomorrow, Text(DateTime.Today.AddDays(1)));
            // Other dates get the full Dutch long date, weekday included: 3 March 2027 gives
            // "woensdag 3 maart 2027".
            Assert.Equal("woensdag 3 maart 2027", Text(new DateTime(2027, 3, 3)));
        }

        [Fact]
        public void ContainerTypesMakeOneIconNameWhateverTheirOrderAndUnknownOnesTheDefaultIcon()
        {
            // "papier, glas,papier" is trimmed, deduplicated and put in order, which gives
            // glas_papier.
            Assert.Equal(Resource.Drawable.glas_papier, ResourceHelper.DeterminePinIcon(new WasteDisposalPin { Types = "papier, glas,papier" }));
            Assert.Equal(Resource.Drawable.home, ResourceHelper.DeterminePinIcon(new WasteDisposalPin { Types = "home" }));
            // An unknown type such as zand makes the whole combination fall back to pointlogo.
            Assert.Equal(Resource.Drawable.pointlogo, ResourceHelper.DeterminePinIcon(new WasteDisposalPin { Types = "glas, zand" }));
        }

        [Fact]
        public void AWasteTypeListTheServerFailsToGiveIsReported()
        {
            using var session = new Session();
            session.SetUp(card: "12345");
            // The notifications page is opened before the calendar is broken.
            session.Send("menu", "tap " + AppResources.MenuNotifications);
            lock (session.BackEnd.Gate)
                session.BackEnd.Residents.Single(r => r.ObjectCode == "OBJ1001").Calendar.Add(null);

            Assert.Contains(AppResources.CouldntLoadWasteCalendar, session.Send("tap " + AppResources.AlarmWasteType));
        }

        [Fact]
        public void AReportHasRemarksOnlyWhenOneIsFilledIn()
        {
            Assert.True(new Models.UserReport { ReportRemarks = "Glas op de stoep" }.HasRemarks);
            Assert.False(new Models.UserReport { ReportRemarks = "" }.HasRemarks);
        }

        [Fact]
        public void TheReportsPageReReadsItsRefreshCommandWhenLoadingEnds()
        {
            // A new model starts out loading, and the refresh command cannot run during loading.
            var model = new ReportOverviewPageModel();
            var changed = new List<string>();
            model.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            Assert.False(model.RefreshCommand.CanExecute(null));

            // Ending the load raises PropertyChanged for RefreshCommand, so bindings check
            // CanExecute again.
            model.IsLoading = false;

            Assert.Contains(nameof(model.RefreshCommand), changed);
            Assert.True(model.RefreshCommand.CanExecute(null));
        }

        [Fact]
        public void CoordinatesReadWithACommaOrAPointAndNothingAsZero()
        {
            // A comma and a point are both read as the decimal separator, and an empty string
            // gives 0.
            Assert.Equal(50.85, LocationHelper.ConvertLatLongStringToDouble("50,85"));
            Assert.Equal(50.85, LocationHelper.ConvertLatLongStringToDouble("50.85"));
            Assert.Equal(0, LocationHelper.ConvertLatLongStringToDouble(""));
        }
    }
}
