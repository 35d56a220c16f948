/*
 * Drives phone-level events through session commands (going offline and online, changing the
 * locale, incoming pushes) and checks what the app shows. Launch can take a dictionary of device
 * values, used here for the manufacturer, the hibernation state and the font scale. Back-end
 * settings are changed under the Gate lock before launch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torrito.Mobile.Afvalapp.Resx;
using Xunit;
using static Torrito.Mobile.Afvalapp.Tests.Session;

namespace Torrito.Mobile.Afvalapp.Tests
{
    public class PhoneTests
    {
        [Fact]
        public void GoingOfflineAlertsOnceShowsTheOfflineViewsAndComingBackOnlineRestoresThem()
        {
            using var session = new Session();
            session.SetUp();

            var alert = session.Send("offline");
            Assert.StartsWith("[dialog] " + AppResources.ConnectionLost, alert);
            Assert.Contains(AppResources.OfflineMessage, alert);
            var settings = session.Send("tap OK", "tap Settings");
            // While offline, the settings page shows the offline view instead of the address form,
            // so the postcode label is missing.
            Assert.Contains(AppResources.OfflineTitle, settings);
            Assert.DoesNotContain(AppResources.Zipcode, settings);
            Assert.DoesNotContain("[dialog]", session.Send("offline"));

            var online = session.Send("online");
            Assert.Contains(AppResources.Zipcode, online);
            Assert.DoesNotContain(AppResources.OfflineTitle, online);
        }

        [Fact]
        public void ANewPhoneLanguageClearsTheCachedTextsSoTheyComeInTheNewLanguage()
        {
            using var session = new Session();
            session.SetUp();
            Assert.Contains("Milieupark langer open", session.Send("menu", "tap " + AppResources.MenuNews));

            // After the locale change, the news that was cached in Dutch is fetched again, now in
            // English.
            session.Send("locale en_US");

            var news = session.Send("menu", "tap " + AppResources.MenuNews);
            Assert.Contains("Recycling park open longer", news);
            Assert.DoesNotContain("Milieupark langer open", news);
        }

        [Fact]
        public void AMaintenanceWindowOnTheServerIsAnnouncedWithItsTimes()
        {
            using var session = new Session();
            lock (session.BackEnd.Gate)
            {
                session.BackEnd.Settings.IsNsiOffline = true;
                session.BackEnd.Settings.NsiBeginOfflineTime = new DateTime(2026, 1, 1, 22, 30, 0);
                // The window runs past midnight, and the message shows only the times of day,
                // 22:30 and 06:15.
                session.BackEnd.Settings.NsiEndOfflineTime = new DateTime(2026, 1, 2, 6, 15, 0);
            }

            var alert = session.Launch();

            Assert.StartsWith("[dialog] " + AppResources.NsiSyncingTitle, alert);
            Assert.Contains(string.Format(AppResources.NsiSyncingMessage, "22:30", "06:15"), alert);
            // No setup was done, so OK leads on to the settings page.
            Assert.StartsWith(Title(AppResources.TitleSettingsPage), session.Send("tap OK"));
        }

        [Fact]
        public void APushMessageShowsOnItsChannelARepeatReplacesItAndOpeningNewsOffersTheItem()
        {
            using var session = new Session();
            session.SetUp();

            // Four pushes arrive in two batches, and the second "Morgen …" push replaces the
            // first, so three notifications remain.
            session.Send("push \"Nieuw bericht van de gemeente\" 1", "push \"Morgen wordt het restafval opgehaald\"");
            session.Send("push \"Uw melding is afgehandeld\"", "push \"Morgen wordt het restafval opgehaald\"");
            var notifications = session.Send("notifications").Split('\n').Where(l => l.Contains("Milieu app:")).ToList();

            Assert.Equal(3, notifications.Count);
            // Each kind of message lands on its own channel: the municipal news push on the news
            // channel, the report update on the report channel and the pickup reminder on the
            // alarm channel.
            Assert.Contains("1. Milieu app: Nieuw bericht van de gemeente [" + FcmKeys.NewsNotificationChannelId + "]", notifications);
            Assert.Contains(notifications, n => n.EndsWith("Uw melding is afgehandeld [" + FcmKeys.UserReportNotificationChannelId + "]"));
            Assert.Contains(notifications, n => n.EndsWith("Morgen wordt het restafval opgehaald [" + FcmKeys.AlarmNotificationChannelId + "]"));

            // Opening the news notification offers the article in a dialog, and once the article
            // is opened the notification is removed.
            var offer = session.Send("open 1");
            Assert.StartsWith("[dialog] " + AppResources.MenuNews, offer);
            Assert.Contains("Milieupark langer open", offer);
            Assert.StartsWith(Title(AppResources.TitleNewsDetailPage), session.Send("tap Open nieuwsbericht"));
            Assert.DoesNotContain("Nieuw bericht", session.Send("notifications"));
        }

        [Fact]
        public void TheReminderPageHintsAtHibernationInTheWordsOfThePhoneAndOpensItsSetting()
        {
            using var session = new Session();
            session.SetUp();
            // Launching with this manufacturer makes the hint use that maker's own name for the
            // setting.
            session.Launch(new Dictionary<string, string> { ["manufacturer"] = "samsung" });

            var reminders = session.Send("menu", "tap " + AppResources.MenuNotifications);
            Assert.Contains(AppResources.HibernationExemptRequestTitle, reminders);
            Assert.Contains(AppResources.HibernationExemptRequestSettingsNameSamsung, reminders);
            Assert.Contains("» opened package:nl.torrito.afvalapp", session.Send("tap " + AppResources.HibernationExemptRequestSettingsButton));

            // A launch that reports no hibernation drops the hint.
            session.Launch(new Dictionary<string, string> { ["hibernation"] = "no" });
            Assert.DoesNotContain(AppResources.HibernationExemptRequestTitle, session.Send("menu", "tap " + AppResources.MenuNotifications));
        }

        [Fact]
        public void DashboardRowsGrowWithThePhonesFontSize()
        {
            using var session = new Session();
            Assert.Contains("(rows 50 high)", session.SetUp());

            // Row height scales with the font scale: 50 at the default and 50 × 1.5 = 75 at scale
            // 1.5.
            Assert.Contains("(rows 75 high)", session.Launch(new Dictionary<string, string> { ["fontScale"] = "1.5" }));
        }
    }
}
