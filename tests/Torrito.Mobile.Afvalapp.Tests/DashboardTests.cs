/*
 * Drives the dashboard, main menu, news and waste calendar through session text commands. Back-end
 * data is seeded under its Gate lock before SetUp wherever the first screen must show it. Some
 * tests stop the server after SetUp to check that pickups and news already fetched stay on screen.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Server;
using Xunit;
using AppResources = Torrito.Mobile.Afvalapp.Resx.AppResources;
using static Torrito.Mobile.Afvalapp.Tests.Session;

namespace Torrito.Mobile.Afvalapp.Tests
{
    public class DashboardTests
    {
        [Fact]
        public void EachMenuEntryOfTheRegionOpensItsPage()
        {
            using var session = new Session();
            session.SetUp(card: "12345");
            // The disposal entry and its page title are region-specific resources named with the
            // region key as suffix, so they are looked up by name rather than through a generated
            // property.
            var disposals = AppResources.ResourceManager.GetString("MenuWasteDisposals_35d4ef625b3b49cfb76839ad73a39506");
            var entries = new[]
            {
                (AppResources.MenuNews, AppResources.TitleNewsPage),
                (AppResources.MenuWasteCalendar, AppResources.TitleWasteCalendarPage),
                (AppResources.Reports, AppResources.Reports),
                (AppResources.MenuNotifications, AppResources.TitleAlarmPage),
                (AppResources.MenuWasteCard, AppResources.TitleWasteCardPage),
                (AppResources.MenuWasteCollections, AppResources.TitleWasteCollectionsPage),
                (AppResources.MenuWasteItems, AppResources.TitleWasteItemsPage),
                (AppResources.MenuTips, AppResources.TitleTipsPage),
                (disposals, AppResources.ResourceManager.GetString("TitleWasteDisposalPage_35d4ef625b3b49cfb76839ad73a39506")),
                (AppResources.MenuParks, AppResources.TitleParksPage),
                (AppResources.MenuStores, AppResources.TitleStoresPage),
                (AppResources.MenuAbout, AppResources.TitleAboutPage),
                (AppResources.MenuContact, AppResources.TitleContactPage),
                (AppResources.MenuAboutThisApp, AppResources.TitleAboutAppPage),
                (AppResources.MenuHome, AppResources.TitleDashboardPage),
            };

            foreach (var (entry, title) in entries)
            {
                // Each entry is tapped from a freshly opened menu, and the list ends on Home, so
                // the loop finishes on the dashboard.
                session.Send("menu");
                Assert.StartsWith(Title(title), session.Send("tap " + entry));
            }
        }

        [Fact]
        public void TheDashboardShowsTheAddressTheNextPickupOfEachTypeTheLatestNewsAndRecentReports()
        {
            using var session = new Session();
            // The report is added before SetUp so that the dashboard's first load already includes
            // it.
            lock (session.BackEnd.Gate)
                session.BackEnd.Reports.Add(new UserReport { Id = 7, DateCreated = DateTime.Now.AddDays(-2), ReportState = Server.UserReportStatus.Reported, ReporterObjectCode = "OBJ1001", ReporterSubjectCode = "SUB2001", CityId = 101, UserReportCategoryId = 2, ReportRemarks = "Volle bak" });

            var dashboard = session.SetUp(card: "12345");

            Assert.Contains("AKERSTRAAT 12", dashboard);
            // Pickup rows are the indented lines with a " | " separator. The first four must be
            // one per waste type, in the order bio, general, paper, plastic.
            var pickups = dashboard.Split('\n').Where(l => l.StartsWith("  ") && l.Contains(" | ")).Take(4).ToList();
            Assert.Equal(4, pickups.Count);
            Assert.Contains(AppResources.WasteTypeBio, pickups[0]);
            Assert.Contains(AppResources.WasteTypeGeneral, pickups[1]);
            Assert.Contains(AppResources.WasteTypePaper, pickups[2]);
            Assert.Contains(AppResources.WasteTypePlastic, pickups[3]);
            Assert.Contains("Milieupark langer open", dashboard);
            Assert.Contains("Volle container | " + AppResources.UserReportStatusReported, dashboard);

            Assert.StartsWith(Title(AppResources.TitleReportDetailPage), session.Send("tap Volle container"));
            Assert.StartsWith(Title(AppResources.TitleDashboardPage), session.Send("back"));
            Assert.StartsWith(Title(AppResources.TitleNewsDetailPage), session.Send("tap Milieupark langer open"));
        }

        [Fact]
        public void BackOnTheDashboardWhenTheServerFailsThePickupsAndTheNewsStay()
        {
            using var session = new Session();
            session.SetUp(card: "12345");
            // Timing starts once SetUp has fetched the news, so the wait below is measured from
            // that moment.
            var newsStored = Stopwatch.StartNew();
            // After a save the dashboard fetches its calendar on each appearance; news over a minute old is fetched again.
            Assert.StartsWith(Title(AppResources.TitleDashboardPage), session.Send("tap " + AppResources.ChangeMyData, "tap " + AppResources.Save));
            // Sleeps until 62 seconds after that moment, two seconds past the one-minute limit;
            // for example, if the save took 5 s, it sleeps 57 s.
            Thread.Sleep(TimeSpan.FromSeconds(62) - newsStored.Elapsed);
            // With the server down, the refetch of the calendar and of the now stale news both
            // fail.
            session.StopServer();

            // Leaving for another page and returning through the menu makes the dashboard appear
            // again, which starts those fetches.
            var dashboard = session.Send("menu", "tap " + AppResources.MenuAboutThisApp, "menu", "tap " + AppResources.MenuHome);

            Assert.StartsWith(Title(AppResources.TitleDashboardPage), dashboard);
            Assert.Contains(AppResources.WasteTypeBio, dashboard);
            Assert.Contains("Milieupark langer open", dashboard);
        }

        [Fact]
        public void NewsIsListedNewestFirstAndALinkInAnArticleOpensInTheBrowser()
        {
            using var session = new Session();
            // The link is added to the back end's copy before SetUp, so the article the app
            // fetches carries it.
            lock (session.BackEnd.Gate)
                session.BackEnd.News.First(n => n.Title == "Nieuwe pmd-zakken").ContentHtml += "<a href=\"mailto:pmd@parkstad .example\">mail ons</a>";
            session.SetUp();

            var news = session.Send("menu", "tap " + AppResources.MenuNews);

            // Newest first means the newer title comes earlier in the screen text.
            Assert.True(news.IndexOf("Milieupark langer open") < news.IndexOf("Nieuwe pmd-zakken"));
            var article = session.Send("tap Milieupark langer open");
            Assert.Contains("Het milieupark is voortaan ook op zaterdagmiddag open.", article);
            Assert.Contains("» opened https://parkstad.example/milieupark", session.Send("tap de website"));

            session.Send("back", "tap Nieuwe pmd-zakken");
            Assert.Contains("De nieuwe pmd-zakken liggen bij de supermarkt.", session.Send("tap mail ons"));
        }

        [Fact]
        public void TheWasteCalendarListsEveryPickupByDate()
        {
            using var session = new Session();
            session.SetUp();

            var calendar = session.Send("menu", "tap " + AppResources.MenuWasteCalendar);

            var rows = calendar.Split('\n').Where(l => l.StartsWith("  ")).ToList();
            // There are eight indented rows, one per pickup, running from general waste first to
            // plastic last.
            Assert.Equal(8, rows.Count);
            Assert.Contains(AppResources.WasteTypeGeneral, rows[0]);
            Assert.Contains(AppResources.WasteTypePlastic, rows[7]);
            Assert.Contains(AppResources.Today, calendar);
        }

        [Fact]
        public void TheWasteCalendarKeepsTheCachedPickupsWhenTheServerFailsAsItOpens()
        {
            using var session = new Session();
            session.SetUp();
            // The server is stopped after SetUp, so only the pickups cached by then can fill the
            // calendar.
            session.StopServer();

            var calendar = session.Send("menu", "tap " + AppResources.MenuWasteCalendar);

            Assert.Equal(8, calendar.Split('\n').Count(l => l.StartsWith("  ")));
        }
    }
}
