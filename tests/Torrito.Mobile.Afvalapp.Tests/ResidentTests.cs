/*
 * Drives the resident pages end to end through a Session: collection reminders, the waste card,
 * the collection history, the waste guide and the tips. Several tests change BackEnd data under
 * its Gate lock after the app has loaded, then reopen a page to see the app follow the change.
 * Others load a page, stop the server and reopen it to check that the cached rows stay. List rows
 * on the screen are the lines that start with two spaces, and the tests count those lines.
 */
using System.Linq;
using Torrito.Mobile.Afvalapp.Resx;
using Xunit;
using static Torrito.Mobile.Afvalapp.Tests.Session;

namespace Torrito.Mobile.Afvalapp.Tests
{
    public class ResidentTests
    {
        [Fact]
        public void AReminderForTheChosenTypesDayAndHourIsStoredOnTheServer()
        {
            using var session = new Session();
            session.SetUp(card: "12345");
            // Toggle 1 switches the reminder on. Saving it with no waste type chosen is refused,
            // and nothing is stored.
            session.Send("menu", "tap " + AppResources.MenuNotifications, "toggle 1");
            var noType = session.Send("tap " + AppResources.Save);
            Assert.Contains(AppResources.NoValidWasteTypesSelected, noType);
            Assert.Empty(session.BackEnd.Alarms);

            var types = session.Send("tap OK", "tap " + AppResources.AlarmWasteType);
            // Exactly four types are offered for this address, and WasteTypeBest is not among
            // them.
            Assert.Equal(4, types.Split('\n').Count(l => l.StartsWith("  ")));
            Assert.DoesNotContain(AppResources.WasteTypeBest, types);
            session.Send("tap " + AppResources.WasteTypeGeneral, "tap " + AppResources.WasteTypePaper, "back");
            // Choosing one day ahead is stored as DayType 1.
            session.Send("tap " + AppResources.AlarmSendNotification, "tap " + AppResources.DayType1DayAhead);
            // Choosing 19:00 is stored as AlertHour 19.
            session.Send("tap " + AppResources.AlarmTime, "tap 19:00");
            Assert.StartsWith(Title(AppResources.TitleDashboardPage), session.Send("tap " + AppResources.Save));

            var alarm = Assert.Single(session.BackEnd.Alarms);
            Assert.True(alarm.IsActive && alarm.HasAlertGeneralWaste && alarm.HasAlertPaper && !alarm.HasAlertBio);
            Assert.Equal(1, alarm.DayType);
            Assert.Equal(19, alarm.AlertHour);
            // The alarm is stored under the object code of the resident at the default address.
            Assert.Equal("OBJ1001", alarm.ObjectCode);
        }

        [Fact]
        public void TheWasteCardShowsTheBarcodeOfTheCardAndItsMessageWhenThereIsNoneOrItIsInvalid()
        {
            using var session = new Session();
            session.SetUp(card: "12345");

            var card = session.Send("menu", "tap " + AppResources.MenuWasteCard);
            // Card 12345 is shown with the MP prefix, drawn in block characters below it.
            Assert.Contains("barcode: MP12345", card);
            Assert.Contains("█", card);
            Assert.DoesNotContain(AppResources.InvalidWasteCardTitle, card);

            lock (session.BackEnd.Gate)
                session.BackEnd.Residents.Single(r => r.ObjectCode == "OBJ1001").LoginName = "MP99999";
            // Going home and back makes the card page check the card again, and it now shows the
            // invalid message.
            var invalid = session.Send("menu", "tap " + AppResources.MenuHome, "menu", "tap " + AppResources.MenuWasteCard);
            Assert.Contains(AppResources.InvalidWasteCardTitle, invalid);
            Assert.DoesNotContain("barcode", invalid);

            // The MyInformation button opens the settings page.
            var settings = session.Send("tap " + AppResources.MyInformation);
            Assert.StartsWith(Title(AppResources.TitleSettingsPage), settings);
            // Clearing field 3 removes the card. Screen reads the current screen without sending
            // another command.
            session.Send("type 3 ", "tap " + AppResources.Save, "menu", "tap " + AppResources.MenuWasteCard);
            Assert.Contains(AppResources.NoWasteCardTitle, session.Screen);
        }

        [Fact]
        public void TheCollectionHistoryShowsBinsWithWeightsAndParkVisitsNewestFirst()
        {
            using var session = new Session();
            session.SetUp(card: "12345");
            var overview = session.Send("menu", "tap " + AppResources.MenuWasteCollections);
            Assert.Contains(AppResources.WasteCollections, overview);

            var bins = session.Send("tap " + AppResources.WasteCollections);
            // Only the indented lines are bin rows. Headers and buttons are left out.
            var rows = bins.Split('\n').Where(l => l.StartsWith("  ")).ToList();
            Assert.Equal(3, rows.Count);
            // Newest first, so rows[0] is the latest collection. It shows a weight with a decimal
            // comma, 12,5, and ends in kg.
            Assert.Contains("GFT-container 140 liter", rows[0]);
            Assert.Contains("12,5", rows[0]);
            Assert.EndsWith("kg", rows[0]);
            Assert.DoesNotContain("Milieupark", bins);

            // The park visits entry is looked up by its resource key through GetString.
            var visits = session.Send("back", "tap " + AppResources.ResourceManager.GetString("ParkVisits"));
            Assert.Equal(2, visits.Split('\n').Count(l => l.StartsWith("  ") && l.Contains("Bezoek Milieupark Heerlen")));
        }

        [Fact]
        public void TheCollectionHistoryStaysWhenTheServerFailsAsItOpensAgain()
        {
            using var session = new Session();
            session.SetUp(card: "12345");
            // Opening the bins list once and going back caches its rows.
            session.Send("menu", "tap " + AppResources.MenuWasteCollections, "tap " + AppResources.WasteCollections, "back");
            session.StopServer();

            var bins = session.Send("tap " + AppResources.WasteCollections);

            Assert.Equal(3, bins.Split('\n').Count(l => l.StartsWith("  ")));
        }

        [Fact]
        public void BinWeightsAreLeftOutWhereTheMunicipalityDoesNotShowThem()
        {
            using var session = new Session();
            // This address is in a municipality whose bins are listed without weights, so no row
            // ends in kg.
            session.SetUp("6461CD", "5", "23456");

            var bins = session.Send("menu", "tap " + AppResources.MenuWasteCollections, "tap " + AppResources.WasteCollections);

            Assert.Contains("Restafvalcontainer", bins);
            Assert.DoesNotContain("kg", bins);
        }

        [Fact]
        public void TheWasteGuideFindsAnItemAndShowsHowToHandItIn()
        {
            using var session = new Session();
            session.SetUp();

            // Typing "bat" in the search field narrows the list to matching items.
            var found = session.Send("menu", "tap " + AppResources.MenuWasteItems, "type 1 bat");

            Assert.Contains("Batterijen", found);
            Assert.DoesNotContain("Pizzadoos", found);
            var item = session.Send("tap Batterijen");
            Assert.StartsWith(Title(AppResources.TitleWasteItemDetailPage), item);
            Assert.Contains("Inzamelbox in de supermarkt", item);
            Assert.Contains("Klein chemisch afval", item);
            Assert.Contains("Plak de polen af.", item);
        }

        [Fact]
        public void TheWasteGuideKeepsItsItemsWhenTheReloadAfterSavingSettingsFails()
        {
            using var session = new Session();
            session.SetUp();
            Assert.Contains("Batterijen", session.Send("menu", "tap " + AppResources.MenuWasteItems));
            // Saving the settings unchanged forces a reload of the items on their next open, and
            // that reload fails once the server is stopped.
            session.Send("menu", "tap " + AppResources.MenuHome, "tap Settings", "tap " + AppResources.Save);
            session.StopServer();

            var items = session.Send("menu", "tap " + AppResources.MenuWasteItems);

            Assert.Contains("Batterijen", items);
            // Both items stay, so the failed reload left the whole cached list in place and not
            // just the first match.
            Assert.Contains("Pizzadoos", items);
        }

        [Fact]
        public void TipsAreListedAndATipOpens()
        {
            using var session = new Session();
            session.SetUp();

            var tips = session.Send("menu", "tap " + AppResources.MenuTips);

            Assert.Contains("Pmd platdrukken", tips);
            Assert.Contains("Druk pakken en flessen plat", session.Send("tap Pmd platdrukken"));
        }
    }
}
