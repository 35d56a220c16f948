using Xunit;

namespace Torrito.Mobile.Afvalapp.Tests
{
    public class FirstStartTests
    {
        [Fact]
        public void SavingAKnownAddressOpensTheDashboardWithTheMenuOfItsRegion()
        {
            using var session = new Session();
            Assert.Contains("== Instellingen ==", session.Launch());

            var dashboard = session.SetUp(card: "12345");

            Assert.Contains("AKERSTRAAT 12", dashboard);
            var menu = session.Send("menu");
            Assert.Contains("AFVALKALENDER", menu);
            Assert.Contains("MIJN AFVALPAS", menu);
        }
    }
}
