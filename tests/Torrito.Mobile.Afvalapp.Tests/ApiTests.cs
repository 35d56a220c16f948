/*
 * Calls the regional and NSI API classes straight against the session's back end, without any
 * screen. Each test makes a session, points the settings store at a file in its folder and sets
 * the region key before calling.
 */
using System;
using System.IO;
using System.Linq;
using Torrito.Mobile.Afvalapp.Models;
using Xunit;
using Settings = Torrito.Mobile.Afvalapp.Helpers.Settings;

namespace Torrito.Mobile.Afvalapp.Tests
{
    /// <summary>The rules the API classes add on top of the back end's routes.</summary>
    public class ApiTests
    {
        /// <summary>
        /// The folder has to exist before the settings path points into it, and the path is set
        /// before the region key so that the key is stored in this session's file.
        /// </summary>
        static Session StartWithSettings(string regionKey)
        {
            var session = new Session();
            Directory.CreateDirectory(session.DataFolder);
            Plugin.Settings.CrossSettings.FilePath = Path.Combine(session.DataFolder, "api-settings.json");
            Settings.RegionKey = regionKey;
            return session;
        }

        [Fact]
        public async System.Threading.Tasks.Task RecentReportsAreTheNewestFirstAndNoMoreThanAsked()
        {
            using var session = StartWithSettings("35d4ef625b3b49cfb76839ad73a39506");
            lock (session.BackEnd.Gate)
                foreach (var days in new[] { 5, 1, 9, 3, 7 })
                    session.BackEnd.Reports.Add(new Server.UserReport { Id = days, DateCreated = DateTime.Now.AddDays(-days), ReporterObjectCode = "OBJ1001", ReporterSubjectCode = "SUB2001", UserReportCategoryId = 1, CityId = 101 });

            // Ids equal days ago, so newest first gives 1, 3, 5, 7, 9, and the limit of 3 keeps 1,
            // 3, 5.
            var recent = await new RegionalApi().GetRecentUserReports("OBJ1001", "SUB2001", 0, "nl-NL", 3);

            Assert.Equal(new long[] { 1, 3, 5 }, recent.Select(r => r.Id));
            // Without an object code the list is empty, even though SUB2001 has reports.
            Assert.Empty(await new RegionalApi().GetRecentUserReports(null, "SUB2001"));
        }

        [Fact]
        public async System.Threading.Tasks.Task ReportsOfAFailedCallAreAnEmptyList()
        {
            using var session = StartWithSettings("not-a-region");

            // The unknown region key makes the call fail, and the API gives an empty list instead
            // of throwing.
            var reports = await new RegionalApi().GetUserReports("OBJ1001", "SUB2001", 0, "nl-NL");

            Assert.Empty(reports);
        }

        [Fact]
        public async System.Threading.Tasks.Task ARefusedAddressOrCardVerifiesAsNothingAndAKnownOneAsTheResident()
        {
            using var session = StartWithSettings("");
            var api = new NsiApi();

            Assert.Null(await api.VerifyCivilian(new Civilian { Zipcode = "9999ZZ", HouseNumber = 1 }));
            Assert.Null(await api.VerifyCivilian(new Civilian { Zipcode = "6411AB", HouseNumber = 12, LoginName = "MP99999" }));
            var resident = await api.VerifyCivilian(new Civilian { Zipcode = "6411AB", HouseNumber = 12, LoginName = "MP12345" });
            Assert.Equal("OBJ1001", resident.ObjectCode);
            Assert.Equal("35d4ef625b3b49cfb76839ad73a39506", resident.Municipality.RegionKey);
        }
    }
}
