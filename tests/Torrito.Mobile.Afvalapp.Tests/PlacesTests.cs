/*
 * Drives the phone app end to end through a Session to check the drop-off map, the parks, the
 * stores and the contact and about texts. Each test sends commands with Send, which returns the
 * screen text after the last command, and then looks for substrings in that text. Several tests
 * first load a page while the back end is up and then call StopServer. The next open then has
 * nothing to fall back on but what the app kept in its data folder, so these tests check that a
 * failed load leaves the cached items in place.
 */
using System;
using System.Collections.Generic;
using Torrito.Mobile.Afvalapp.Resx;
using Xunit;
using static Torrito.Mobile.Afvalapp.Tests.Session;

namespace Torrito.Mobile.Afvalapp.Tests
{
    public class PlacesTests
    {
        [Fact]
        public void TheDropOffMapShowsTheContainersWithAnIconForTheirTypesAndHasALegend()
        {
            using var session = new Session();
            session.SetUp();
            // The gps setting fixes the phone's position, and the map is expected to centre on it:
            // "50.887,5.978" is shown as "map around 50.887, 5.978".
            session.Launch(new Dictionary<string, string> { ["gps"] = "50.887,5.978" });

            // This menu entry is looked up by its resource key through ResourceManager.GetString
            // rather than through a generated property.
            var map = session.Send("menu", "tap " + AppResources.ResourceManager.GetString("MenuWasteDisposals_35d4ef625b3b49cfb76839ad73a39506"));

            Assert.Contains("map around 50.887, 5.978", map);
            // Markers read "marker N: name - YouCanOffer types @ lat, lon icon name", and the icon
            // name joins the container types with underscores. Here "glas, papier" gives
            // glas_papier.
            Assert.Contains("marker 1: Containers Pancratiusplein - " + AppResources.YouCanOffer + " glas, papier @ 50.888, 5.98 icon glas_papier", map);
            Assert.Contains("Containers Schinkelplein - " + AppResources.YouCanOffer + " blik, glas, textiel @ 50.884, 5.972 icon blik_glas_textiel", map);
            // The resident's own address is also a marker, labelled YourZipcode and drawn with the
            // home icon.
            Assert.Contains(AppResources.YourZipcode + " @ 50.8862, 5.976 icon home", map);
            Assert.DoesNotContain("Kerkrade", map);

            var legend = session.Send("tap Legenda");
            // Title wraps the page title as "== title ==", so StartsWith checks which page is
            // open.
            Assert.StartsWith(Title(AppResources.TitleWasteDisposalLegendPage), legend);
            // Legend rows pair an image path with its label, separated by " | ".
            Assert.Contains("(Maps/map_home) | " + AppResources.YourZipcode, legend);
            Assert.Contains("(Maps/map_textiel) | " + AppResources.WasteTypeTextile, legend);
        }

        [Fact]
        public void TheDropOffMapKeepsTheContainersTheReportMapCachedWhenTheServerFailsAsItOpens()
        {
            using var session = new Session();
            session.SetUp(card: "12345");
            // A card number is needed to reach reporting. This walk opens the location map of a
            // new report, and that load is what puts the containers in the cache.
            session.Send("menu", "tap " + AppResources.Reports, "tap " + AppResources.NewReportOverview, "tap Zwerfafval", "tap " + AppResources.Next);
            Assert.Contains("Containers Schinkelplein", session.Send("tap " + AppResources.Yes, "tap " + AppResources.Location));
            // The report in progress is discarded: back, then cancel, then Yes to confirm.
            session.Send("back", "tap " + AppResources.CancelLabel, "tap " + AppResources.Yes);
            session.StopServer();

            // The back end is stopped, so both containers can only come from what the report map
            // stored.
            var map = session.Send("menu", "tap " + AppResources.ResourceManager.GetString("MenuWasteDisposals_35d4ef625b3b49cfb76839ad73a39506"));

            Assert.Contains("Containers Pancratiusplein", map);
            Assert.Contains("Containers Schinkelplein", map);
        }

        [Fact]
        public void AParkShowsItsInfoRulesTariffsAndMapInTabs()
        {
            using var session = new Session();
            session.SetUp();

            var parks = session.Send("menu", "tap " + AppResources.MenuParks);
            // The parks list is expected in this order, Heerlen before Kerkrade.
            Assert.True(parks.IndexOf("Milieupark Heerlen") < parks.IndexOf("Milieupark Kerkrade"));

            Assert.Contains("Open van dinsdag tot en met zaterdag.", session.Send("tap Milieupark Heerlen"));
            Assert.Contains("Neem uw afvalpas mee.", session.Send("tap " + AppResources.ParkDetailRules));
            Assert.Contains("Grof afval: 5 euro per 100 kg.", session.Send("tap " + AppResources.ParkDetailTariffs));
            var map = session.Send("tap " + AppResources.ParkDetailMap);
            Assert.Contains("marker 1: Milieupark Heerlen - Parkweg 1, 6411 AA Heerlen @ 50.8925, 5.9712", map);
            // The map tab replaces the tariffs content, so no tariff text is left on the screen.
            Assert.DoesNotContain("Grof afval", map);
        }

        [Fact]
        public void AStoreShowsItsAddressOpeningTimesAndMapAndThePickUpAndBringBackTextsOpen()
        {
            using var session = new Session();
            session.SetUp();

            var stores = session.Send("menu", "tap " + AppResources.MenuStores);
            // The stores list has a "-- PickupRetrieve --" section header that holds the pick-up
            // and bring-back entries.
            Assert.Contains("-- " + AppResources.PickupRetrieve + " --", stores);

            var store = session.Send("tap Kringloop Heerlen");
            Assert.Contains("Winkelstraat 4, 6411 AC Heerlen", store);
            Assert.Contains("Ma t/m za 10:00 - 17:00", store);
            Assert.Contains("marker 1: Kringloop Heerlen", session.Send("tap Kaart"));

            // Two backs leave the map tab and the store detail and return to the stores list.
            session.Send("back", "back");
            Assert.Contains("Kringloopwinkels nemen bruikbare spullen gratis in.", session.Send("tap " + AppResources.RecyclePickup));
            session.Send("back");
            Assert.Contains("Grote spullen halen de kringloopwinkels op afspraak bij u op.", session.Send("tap " + AppResources.RecycleRetrieve));
        }

        [Fact]
        public void ContactAndAboutShowTheTextsOfTheRegionAndAMailLinkOpensTheMailApp()
        {
            using var session = new Session();
            session.SetUp();

            var contact = session.Send("menu", "tap " + AppResources.MenuContact);
            Assert.Contains("Bel 045 000 0000", contact);
            // Tapping a mail link makes the phone report the mailto URI it opened, marked with "»
            // opened".
            Assert.Contains("» opened mailto:info@parkstad.example", session.Send("tap info@parkstad.example"));

            var about = session.Send("menu", "tap " + AppResources.MenuAbout);
            Assert.Contains("Regio Parkstad haalt het afval op in Heerlen en Kerkrade.", about);
        }

        [Fact]
        public void ListsKeepTheirCachedItemsWhenAForcedReloadFailsWhileOnline()
        {
            using var session = new Session();
            session.SetUp();
            // Each pair is a menu entry and one item that its list must show once it has loaded.
            var lists = new[] { (AppResources.MenuNews, "Milieupark langer open"), (AppResources.MenuTips, "Gft in de zomer"), (AppResources.MenuParks, "Milieupark Heerlen"), (AppResources.MenuStores, "Kringloop Heerlen") };
            foreach (var (entry, item) in lists)
                Assert.Contains(item, session.Send("menu", "tap " + entry));

            // Saving the settings unchanged is the step that makes the lists reload on their next
            // open, and that reload then runs into the stopped server.
            session.Send("menu", "tap " + AppResources.MenuHome, "tap Settings", "tap " + AppResources.Save);
            session.StopServer();

            foreach (var (entry, item) in lists)
                Assert.Contains(item, session.Send("menu", "tap " + entry));
        }

        [Fact]
        public void TextsKeepTheirCachedCopyWhenTheRefreshOfAMinuteOldCopyFails()
        {
            using var session = new Session();
            session.SetUp();
            // Contact, about and the pick-up text are each opened once, so that a copy of each is
            // cached.
            session.Send("menu", "tap " + AppResources.MenuContact, "menu", "tap " + AppResources.MenuAbout);
            session.Send("menu", "tap " + AppResources.MenuStores, "tap " + AppResources.RecyclePickup, "back");

            session.StopServer();
            // Waiting 61 seconds, just past one minute, makes the cached copies old enough that
            // opening them tries the stopped server again.
            System.Threading.Thread.Sleep(TimeSpan.FromSeconds(61));

            Assert.Contains("Kringloopwinkels nemen bruikbare spullen gratis in.", session.Send("tap " + AppResources.RecyclePickup));
            Assert.Contains("Bel 045 000 0000", session.Send("menu", "tap " + AppResources.MenuContact));
            Assert.Contains("Regio Parkstad haalt het afval op in Heerlen en Kerkrade.", session.Send("menu", "tap " + AppResources.MenuAbout));
        }
    }
}
