/*
 * Client for the regional service: most methods build a Refit proxy for IRegionalApi over one
 * cached HttpClient and await the matching endpoint, passing the language through where the
 * endpoint takes one. The cached client authenticates with Basic credentials that use the region
 * key as both user name and password, and adds the regional API key header. Report retrieval has
 * behaviour of its own: GetUserReports turns any failure into an empty list, and
 * GetRecentUserReports sorts and trims that list. GetUserReportPhotoURL builds a photo address
 * directly, without any request.
 */
using Newtonsoft.Json;
using Refit;
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Text;
using System.Net.Http;
using System.Threading.Tasks;

namespace Torrito.Mobile.Afvalapp
{
    public class RegionalApi : IRegionalApi
    {
        HttpClient _httpClient;

        // The models carry Newtonsoft.Json attributes, so Refit (de)serializes with Newtonsoft.Json.
        static readonly RefitSettings RefitSettings = new RefitSettings(new NewtonsoftJsonContentSerializer());

        public async Task<List<Park>> GetParks(string language)
        {
            var api = RestService.For<IRegionalApi>(CreateClient(), RefitSettings);
            return await api.GetParks(language);
        }
        public async Task<List<News>> GetNews(string language)
        {
            var api = RestService.For<IRegionalApi>(CreateClient(), RefitSettings);
            return await api.GetNews(language);
        }

        public async Task<News> GetNewsById(long id, string language)
        {
            var api = RestService.For<IRegionalApi>(CreateClient(), RefitSettings);
            return await api.GetNewsById(id, language);

        }

        public async Task<List<Store>> GetStores(string language)
        {
            var api = RestService.For<IRegionalApi>(CreateClient(), RefitSettings);
            return await api.GetStores(language);
        }
        /// <summary>
        /// Language defaults to en-US here and in the other text, tip, item and report calls when
        /// the caller passes none.
        /// </summary>
        public async Task<List<ApplicationText>> GetTexts(string language = "en-US")
        {
            var api = RestService.For<IRegionalApi>(CreateClient(), RefitSettings);
            return await api.GetTexts(language);
        }

        public async Task<List<ApplicationText>> GetTextsByType(ApplicationTextType type, string language = "en-US")
        {
            var api = RestService.For<IRegionalApi>(CreateClient(), RefitSettings);
            return await api.GetTextsByType(type, language);
        }

        public async Task<List<Tip>> GetTips(string language = "en-US")
        {
            var api = RestService.For<IRegionalApi>(CreateClient(), RefitSettings);
            return await api.GetTips(language);
        }

        public async Task<Region> GetRegion()
        {
            var api = RestService.For<IRegionalApi>(CreateClient(), RefitSettings);
            return await api.GetRegion();
        }

        public async Task<List<WasteItem>> GetWasteItems(string language = "en-US")
        {
            var api = RestService.For<IRegionalApi>(CreateClient(), RefitSettings);
            return await api.GetWasteItems(language);
        }

        public async Task<NsiSettings> GetNsiSettings()
        {
            var api = RestService.For<IRegionalApi>(CreateClient(), RefitSettings);
            return await api.GetNsiSettings();
        }

        /// <summary>
        /// Returns the raw HttpResponseMessage instead of a model, so the caller reads the status
        /// itself.
        /// </summary>
        public async Task<HttpResponseMessage> SendAppUsageLog(AppUsage appUsageEntry)
        {
            var api = RestService.For<IRegionalApi>(CreateClient(), RefitSettings);
            return await api.SendAppUsageLog(appUsageEntry);
        }


        public async Task<List<UserReportCategory>> GetUserReportCategories(long cityId, string language = "en-US")
        {
            var api = RestService.For<IRegionalApi>(CreateClient(), RefitSettings);
            return await api.GetUserReportCategories(cityId, language);
        }


        /// <summary>
        /// Any exception, including network errors, timeouts and error status codes, becomes an
        /// empty list, so callers cannot tell a failure from having no reports.
        /// </summary>
        public async Task<List<UserReport>> GetUserReports(string objectCode, string subjectCode, int yearFilter = 0, string language = "en-US")
        {
            try
            {
                var api = RestService.For<IRegionalApi>(CreateClient(), RefitSettings);
                return await api.GetUserReports(objectCode, subjectCode, yearFilter, language);
            }
            catch (Exception)
            {
                return new List<UserReport>();
            }
        }

        /// <summary>
        /// Example: with objectCode null the service is never called. Otherwise, if the service
        /// yields 8 reports and maxAmount is 3, the 3 with the latest DateCreated come back, newest
        /// first.
        /// </summary>
        public async Task<List<UserReport>> GetRecentUserReports(string objectCode, string subjectCode, int yearFilter = 0, string language = "en-US", int maxAmount = Constants.MaxShownRecentReportsInHome)
        {
            if (objectCode == null)
            {
                return new List<UserReport>();
            } else
            {
                List<UserReport> reports = await GetUserReports(objectCode, subjectCode, yearFilter, language);
                // Covers a null list coming back from the service, which GetUserReports passes
                // through unchanged.
                if (reports == null)
                {
                    return new List<UserReport>();
                }
                else
                {
                    // Take returns fewer items when there are fewer reports, and none when
                    // maxAmount is 0 or less.
                    return reports.OrderByDescending(x => x.DateCreated).Take(maxAmount).ToList();
                }
            }
        }

        /// <summary>
        /// Needs no request or instance. With objectCode "A1", subjectCode "B2" and reportId 7, it
        /// yields the regional base address followed by /api/v1/userreports/photo/A1/B2/7. Returns
        /// null if either code is null or empty, and the parts are joined without URL-encoding.
        /// </summary>
        public static string GetUserReportPhotoURL(string objectCode, string subjectCode, long reportId)
        {
            if (!String.IsNullOrEmpty(objectCode) && !String.IsNullOrEmpty(subjectCode))
                return Constants.RegionalApiBaseUrl + "/api/v1/userreports/photo" + "/" + objectCode + "/" + subjectCode + "/" + reportId;
            else
                return null;
        }

        public async Task<UserReport> SendUserReport(UserReport userReport)
        {
            var api = RestService.For<IRegionalApi>(CreateClient(), RefitSettings);
            return await api.SendUserReport(userReport);
        }

        HttpClient CreateClient()
        {
            // Built on first use and reused for this instance. The Basic header is the UTF-8 bytes
            // of "regionKey:regionKey" in Base64, taken from Settings.RegionKey at that moment.
            if (_httpClient == null)
            {
                _httpClient = new HttpClient
                {
                    BaseAddress = new Uri(Constants.RegionalApiBaseUrl),
                    Timeout = TimeSpan.FromSeconds(60)
                };

                _httpClient.DefaultRequestHeaders.Accept.Clear();
                _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                var byteArray = Encoding.UTF8.GetBytes(Settings.RegionKey + ":" + Settings.RegionKey);
                _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
                _httpClient.DefaultRequestHeaders.Add("API_KEY", ApiKeys.RegionalApiKey);
                
            }
            return _httpClient;
        }
    }
}
