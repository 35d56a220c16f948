using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Torrito.Mobile.Afvalapp.Models;
using Refit;

namespace Torrito.Mobile.Afvalapp
{
    public interface INsiApi
    {
		/// <summary>
		/// Placeholders are lowercase while the parameters are camelCase; Refit matches the
		/// argument to the route segment.
		/// </summary>
		[Get("/nsi/addition/{zipcode}/{housenr}")]
		Task<List<String>> GetAdditions(string zipCode, int houseNr);

        [Post("/users/validate")]
        Task<Models.Civilian> VerifyCivilian(Models.Civilian civilianToValidate);

        [Get("/nsi/waste/calendars")]
		Task<List<Models.WasteCalendar>> GetWasteCalendars();

        /// <summary>
        /// Same data as the unfiltered call, limited to one calendar year.
        /// </summary>
        [Get("/nsi/waste/calendars/{year}")]
        Task<List<Models.WasteCalendar>> GetWasteCalendarsByYear(int year);

        [Get("/nsi/waste/calendartypes/{objectcode}/{year}")]
		Task<List<WasteCalendarType>> GetWasteCalendarTypes(string objectCode, int year);

		[Get("/nsi/waste/collections")]
		Task<List<Models.WasteCollection>> GetWasteCollections();

		[Get("/nsi/waste/disposals")]
		Task<List<Models.WasteDisposal>> GetWasteDisposals();
    }
}
