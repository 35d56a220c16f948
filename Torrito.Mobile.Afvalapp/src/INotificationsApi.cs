/*
 * Refit contract for the notification service that reads and posts device registrations and
 * alarms, each request asking for JSON.
 */
using Refit;
using Torrito.Mobile.Afvalapp.Models;
using System.Threading.Tasks;

namespace Torrito.Mobile.Afvalapp
{
    /// <summary>
    /// INotificationsApi.cs
    /// </summary>
    [Headers("Accept: application/json")]
    public interface INotificationsApi
    {
        /// <summary>
        /// installId is not in the route, so Refit sends it as a query parameter, as in GetAlarm.
        /// </summary>
        [Get("/api/v1/registrations")]
        Task<Installation> GetInstallation(string installId);

        [Get("/api/v1/alarms")]
        Task<Alarm> GetAlarm(string installId);

        [Post("/api/v1/registrations")]
        Task<DeviceRegistration> Register([Body] Installation installation);

        /// <summary>
        /// The reply body comes back as a plain string.
        /// </summary>
        [Post("/api/v1/alarms")]
        Task<string> SaveAlarm([Body] Alarm alarm);
    }
}
