using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Torrito.Mobile.Afvalapp.Models;
using Refit;

namespace Torrito.Mobile.Afvalapp
{
	public interface IRegionalApi
	{
        [Get("/nsi/regional/texts/{language}")]
        Task<List<ApplicationText>> GetTexts(string language);

		/// <summary>
		/// The placeholder is capitalised unlike the others; it is filled from the enum argument.
		/// </summary>
		[Get("/nsi/regional/texts/{Type}/{language}")]
        Task<List<ApplicationText>> GetTextsByType(ApplicationTextType type, string language);

        [Get("/nsi/regional/parks/{language}")]
		Task<List<Park>> GetParks(string language);

		[Get("/nsi/regional/regions")]
		Task<Models.Region> GetRegion();

        [Get("/nsi/regional/stores/{language}")]
        Task<List<Store>> GetStores(string language);

        [Get("/nsi/regional/news/{id}/{language}")]
		Task<Models.News> GetNewsById(long id, string language);

        [Get("/nsi/regional/news/{language}")]
		Task<List<Models.News>> GetNews(string language);

		[Get("/nsi/regional/tips/{language}")]
		Task<List<Models.Tip>> GetTips(string language);

		[Get("/nsi/regional/wastes/{language}")]
		Task<List<Models.WasteItem>> GetWasteItems(string language);

        [Get("/nsi/settings")]
        Task<NsiSettings> GetNsiSettings();

		/// <summary>
		/// Returns the raw response, so the caller reads the status itself instead of a parsed
		/// model.
		/// </summary>
		[Post("/nsi/appusagelog")]
		Task<HttpResponseMessage> SendAppUsageLog(Models.AppUsage appUsageEntry);

		[Get("/nsi/regional/userreportcategories/{cityId}/{language}")]
		Task<List<Models.UserReportCategory>> GetUserReportCategories(long cityId, string language);

		[Post("/nsi/regional/userreports")]
		Task<Models.UserReport> SendUserReport(Models.UserReport userReport);

		/// <summary>
		/// All four segments are required, so empty strings would produce empty path segments.
		/// </summary>
		[Get("/nsi/regional/userreports/{objectcode}/{subjectCode}/{yearFilter}/{language}")]
		Task<List<Models.UserReport>> GetUserReports(string objectcode, string subjectCode,
			int yearFilter, string language);
	}
}
