/*
 * Drives the About-this-app page through the session's text commands and reads the screen text
 * that comes back. Result finds a check's label line and takes the line after it, which the
 * push-check tests compare with the check image. The hidden push-check page opens on the sixth tap
 * of the version line.
 */
using System.Linq;
using Torrito.Mobile.Afvalapp.Resx;
using Xunit;
using static Torrito.Mobile.Afvalapp.Tests.Session;

namespace Torrito.Mobile.Afvalapp.Tests
{
    public class AppInfoTests
    {
        /// <summary>The line after a check's label: its image when the check passed.</summary>
        static string Result(string screen, string check)
        {
            // IndexOf needs a line equal to the whole label. If none is, it gives -1, and the
            // first line of the screen is returned instead.
            var lines = screen.Split('\n').ToList();
            return lines[lines.IndexOf(check) + 1];
        }

        [Fact]
        public void AboutThisAppShowsThePackageVersionAndOpensItsLinksDisclaimerAndPrivacyStatement()
        {
            using var session = new Session();
            session.SetUp();

            var about = session.Send("menu", "tap " + AppResources.MenuAboutThisApp);

            Assert.Equal("v1.0.0", Result(about, AppResources.VersionNr));
            Assert.Contains("» opened https://www.wastecompany.example", session.Send("tap " + AppResources.DevelopedBy));
            Assert.Contains("» opened https://wastecompany.example/privacyverklaring", session.Send("tap " + AppResources.TitlePrivacyPolicyPage));
            var disclaimer = session.Send("tap " + AppResources.TitleProclaimerPage);
            Assert.StartsWith(Title(AppResources.TitleProclaimerPage), disclaimer);
            Assert.StartsWith(Title(AppResources.TitleAboutAppPage), session.Send("back"));
        }

        [Fact]
        public void TappingTheVersionSixTimesOpensThePushChecksAgainstTheServer()
        {
            using var session = new Session();
            session.SetUp(card: "12345");
            session.Send("menu", "tap " + AppResources.MenuAboutThisApp);
            // Taps one to five keep the about page showing, and only the sixth opens the checks.
            for (var tap = 1; tap < 6; tap++)
                Assert.StartsWith(Title(AppResources.TitleAboutAppPage), session.Send("tap " + AppResources.VersionNr));

            var checks = session.Send("tap " + AppResources.VersionNr);

            Assert.StartsWith(Title(AppResources.TitlePushCheckPage), checks);
            // With card 12345 set up, local push and the remote registration of the install id
            // pass, while the remote alarm check does not.
            Assert.Equal("image: check.png", Result(checks, AppResources.CheckIsLocalPushEnabled));
            Assert.Equal("image: check.png", Result(checks, AppResources.CheckIsInstallIdRemoteRegistered));
            Assert.NotEqual("image: check.png", Result(checks, AppResources.CheckIsAlarmSavedRemote));
            var installId = session.BackEnd.Registrations.Single().InstallationId;
            Assert.Contains(installId, session.Send("tap " + AppResources.CheckHasInstallId));
        }

        [Fact]
        public void ThePushChecksFinishWhenTheServerCannotBeReached()
        {
            using var session = new Session();
            session.SetUp(card: "12345");
            session.Send("menu", "tap " + AppResources.MenuAboutThisApp);
            session.StopServer();

            // All six taps go in one Send, and the screen after the last one is checked.
            var checks = session.Send("tap " + AppResources.VersionNr, "tap " + AppResources.VersionNr, "tap " + AppResources.VersionNr,
                "tap " + AppResources.VersionNr, "tap " + AppResources.VersionNr, "tap " + AppResources.VersionNr);

            Assert.StartsWith(Title(AppResources.TitlePushCheckPage), checks);
            // With the server stopped, each check must still end without a busy marker, and the
            // install-id check passes anyway.
            Assert.DoesNotContain("(busy)", checks);
            Assert.Equal("image: check.png", Result(checks, AppResources.CheckHasInstallId));
        }
    }
}
