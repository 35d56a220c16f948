/*
 * Refit contract for the regional service that returns texts, places, news, tips, waste items,
 * settings and user reports, and posts usage logs and reports, asking for JSON on every call.
 */
using Refit;
using Torrito.Mobile.Afvalapp.Models;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Torrito.Mobile.Afvalapp
{
    [Headers("Accept: application/json")]
    public interface IRegionalApi
    {
        /// <summary>
        /// A language left out by the caller still goes out as language=en-US in the query.
        /// </summary>
        [Get("/api/v1/texts")]
        Task<List<ApplicationText>> GetTexts(string language = "en-US");

        /// <summary>
        /// Same path as GetTexts; the only difference is the extra type query parameter.
        /// </summary>
        [Get("/api/v1/texts")]
        Task<List<ApplicationText>> GetTextsByType(ApplicationTextType type, string language = "en-US");


        [Get("/api/v1/parks")]
        Task<List<Park>> GetParks(string language = "en-US");

        [Get("/api/v1/regions")]
        Task<Region> GetRegion();

        [Get("/api/v1/stores")]
        Task<List<Store>> GetStores(string language = "en-US");

        /// <summary>
        /// id fills the route; language stays in the query.
        /// </summary>
        [Get("/api/v1/news/{id}")]
        Task<News> GetNewsById(long id, string language = "en-US");

        [Get("/api/v1/news")]
        Task<List<News>> GetNews(string language = "en-US");

        [Get("/api/v1/tips")]
        Task<List<Tip>> GetTips(string language = "en-US");

        [Get("/api/v1/wasteitems")]
        Task<List<WasteItem>> GetWasteItems(string language = "en-US");

        [Get("/api/v1/settings")]
        Task<NsiSettings> GetNsiSettings();

        /// <summary>
        /// The caller receives the raw response and inspects it itself.
        /// </summary>
        [Post("/api/v1/logs/appusage")]
        Task<HttpResponseMessage> SendAppUsageLog(AppUsage appUsageEntry);

        /// <summary>
        /// cityId fills the route segment.
        /// </summary>
        [Get("/api/v1/userreportcategories/{cityId}")]
        Task<List<UserReportCategory>> GetUserReportCategories(long cityId, string language = "en-US");

        [Post("/api/v1/userreports")]
        Task<UserReport> SendUserReport([Body] UserReport userReport);

        /// <summary>
        /// objectcode and subjectCode fill the route; yearFilter is always sent, as 0 when omitted,
        /// together with language.
        /// </summary>
        [Get("/api/v1/userreports/{objectcode}/{subjectCode}")]
        Task<List<UserReport>> GetUserReports(string objectcode, string subjectCode, int yearFilter = 0, string language = "en-US");
    }
}
