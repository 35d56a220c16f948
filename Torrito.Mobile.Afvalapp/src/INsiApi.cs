/*
 * Refit contract for the calendar service, covering civilian checks, waste calendars, collections
 * and disposals, with JSON asked for on every call.
 */
using Refit;
using Torrito.Mobile.Afvalapp.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torrito.Mobile.Afvalapp
{
    /// <summary>
    /// INsiApi.cs
    /// </summary>
    [Headers("Accept: application/json")]
    public interface INsiApi
    {
        /// <summary>
        /// zipCode and houseNr go out as query parameters.
        /// </summary>
        [Get("/api/v1/civilians/additions")]
        Task<List<string>> GetAdditions(string zipCode, int houseNr);

        /// <summary>
        /// The civilian is serialized as the request body, and the verified result is returned.
        /// </summary>
        [Post("/api/v1/civilians/verify")]
        Task<Civilian> VerifyCivilian([Body] Civilian civilianToValidate);

        [Get("/api/v1/wastecalendars")]
        Task<List<WasteCalendar>> GetWasteCalendars();

        /// <summary>
        /// year fills the route segment, for example 2024 gives /api/v1/wastecalendars/2024.
        /// </summary>
        [Get("/api/v1/wastecalendars/{year}")]
        Task<List<WasteCalendar>> GetWasteCalendarsByYear(int year);

        /// <summary>
        /// objectCode and year are query parameters.
        /// </summary>
        [Get("/api/v1/wastecalendars/types")]
        Task<List<WasteCalendarType>> GetWasteCalendarTypes(string objectCode, int year);

        [Get("/api/v1/wastecollections")]
        Task<List<WasteCollection>> GetWasteCollections();

        [Get("/api/v1/wastedisposals")]
        Task<List<WasteDisposal>> GetWasteDisposals();

    }
}
