/*
 * Covers the app's first start and later launches: the settings page, validation of the address
 * form, a switch to another region, the usage log, push registration and the recheck of a stored
 * setup. Launch starts the app without setting it up, while SetUp(card:) is followed by logs for
 * that card. Some tests edit settings.json in the session folder directly and launch again.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Torrito.Mobile.Afvalapp.Resx;
using Xunit;

namespace Torrito.Mobile.Afvalapp.Tests
{
    public class FirstStartTests
    {
        [Fact]
        public void SavingAKnownAddressWithAnAdditionAndCardOpensTheDashboardAndTheMenuOfItsRegion()
        {
            using var session = new Session();
            Assert.Contains(Session.Title(AppResources.TitleSettingsPage), session.Launch());

            // Fields are numbered in screen order: 1 is the postcode, 2 the house number and 3 the
            // card. Toggle 1 is the disclaimer, as the next test shows by getting no disclaimer
            // error after it.
            session.Send("type 1 6301GH", "type 2 7", "tap " + AppResources.Addition, "tap B", "type 3 34567", "toggle 1");
            var dashboard = session.Send("tap " + AppResources.Save);

            Assert.Contains("GROTESTRAAT 7 B", dashboard);
            Assert.Contains("6301GH VALKENBURG", dashboard);
            var menu = session.Send("menu");
            // Menu entries appear in capitals, so the labels are compared upper-cased. This
            // address's region has stores but no waste calendar.
            Assert.Contains(AppResources.MenuStores.ToUpper(), menu);
            Assert.DoesNotContain(AppResources.MenuWasteCalendar.ToUpper(), menu);
        }

        [Fact]
        public void AnInvalidPostcodeAndNoHouseNumberGiveOneAlertListingEachBrokenRule()
        {
            using var session = new Session();
            session.Launch();

            // No house number is typed, so one dialog must list both the postcode rule and the
            // house-number rule.
            var alert = session.Send("type 1 12AB", "toggle 1", "tap " + AppResources.Save);

            Assert.StartsWith("[dialog] " + AppResources.ErrorOccurredTitle, alert);
            Assert.Contains(AppResources.SettingsIncomplete, alert);
            Assert.Contains(AppResources.InvalidZipcode, alert);
            Assert.Contains(AppResources.InvalidHouseNr, alert);
            Assert.DoesNotContain(AppResources.ProclaimerNotAccepted, alert);
            Assert.Contains(Session.Title(AppResources.TitleSettingsPage), session.Send("tap OK"));
        }

        [Fact]
        public void ANewAddressInAnotherRegionShowsItsDataAndRebuildsTheMenu()
        {
            using var session = new Session();
            session.SetUp();
            Assert.Contains(AppResources.MenuWasteCalendar.ToUpper(), session.Send("menu"));

            session.Send("tap " + AppResources.MenuHome, "tap Settings", "type 1 6211EF", "type 2 30");
            var dashboard = session.Send("tap " + AppResources.Save);

            System.IO.File.WriteAllText("/tmp/fail.txt", dashboard);
            Assert.Contains("KESSELSKADE 30", dashboard);
            Assert.Contains("6211EF MAASTRICHT", dashboard);
            var menu = session.Send("menu");
            Assert.DoesNotContain(AppResources.MenuWasteCalendar.ToUpper(), menu);
            Assert.DoesNotContain(AppResources.MenuWasteCard.ToUpper(), menu);
            Assert.Contains(AppResources.MenuStores.ToUpper(), menu);
        }

        [Fact]
        public void TheFirstStartLogsAnUnknownInstallAndLaterStartsLogTheResident()
        {
            using var session = new Session();
            session.Launch();
            var first = Assert.Single(session.BackEnd.UsageLogs);
            Assert.Matches("^[0-9a-f]{32}$", first.InstallationId);
            Assert.Equal("N/A", first.CardNumber);

            session.SetUp(card: "12345");
            session.Launch();

            // The install id from the first start is kept, and card 12345 is logged as MP12345,
            // together with the region key and municipality of the address.
            var later = session.BackEnd.UsageLogs.Last();
            Assert.Equal(first.InstallationId, later.InstallationId);
            Assert.Equal("MP12345", later.CardNumber);
            Assert.Equal("35d4ef625b3b49cfb76839ad73a39506", later.RegionKey);
            Assert.Equal(101, later.MunicipalityId);
        }

        [Fact]
        public void TheAppRegistersForPushAtStartAndAgainOnANewToken()
        {
            using var session = new Session();
            session.SetUp(card: "12345");
            var installId = session.BackEnd.UsageLogs.First().InstallationId;
            var registration = Assert.Single(session.BackEnd.Registrations);
            Assert.Equal(installId, registration.InstallationId);
            Assert.Contains("region:35d4ef625b3b49cfb76839ad73a39506", registration.Tags);
            Assert.Contains("lang:nl-NL", registration.Tags);

            // A new push token replaces the single registration rather than adding a second one,
            // and the replacement has a different push channel.
            session.Send("token");

            var renewed = Assert.Single(session.BackEnd.Registrations);
            Assert.NotEqual(registration.PushChannel, renewed.PushChannel);
        }

        [Fact]
        public void AnOlderSetupWithoutCityIsCheckedAgainAtStart()
        {
            using var session = new Session();
            session.SetUp(card: "12345");
            var settingsFile = Path.Combine(session.DataFolder, "settings.json");
            var settings = JObject.Parse(File.ReadAllText(settingsFile));
            // With the city id zeroed and the subject code cleared, the next launch looks the
            // address up again and writes 101 and SUB2001 back.
            settings["cityId_key"] = 0;
            settings["subjectCode_key"] = "";
            File.WriteAllText(settingsFile, settings.ToString());

            session.Launch();
            Assert.Equal(101, (long)JObject.Parse(File.ReadAllText(settingsFile))["cityId_key"]);
            Assert.Equal("SUB2001", (string)JObject.Parse(File.ReadAllText(settingsFile))["subjectCode_key"]);

            // The same JObject is written again, so the subject code is cleared once more too.
            // With the resident gone from the back end, the recheck fails and the app opens the
            // settings page.
            settings["cityId_key"] = 0;
            File.WriteAllText(settingsFile, settings.ToString());
            lock (session.BackEnd.Gate)
                session.BackEnd.Residents.RemoveAll(r => r.ObjectCode == "OBJ1001");
            Assert.Contains(Session.Title(AppResources.TitleSettingsPage), session.Launch());
        }
    }
}
