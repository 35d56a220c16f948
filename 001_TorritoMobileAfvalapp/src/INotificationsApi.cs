using System.Threading.Tasks;
using Akavache;
using Refit;

namespace Torrito.Mobile.Afvalapp
{
    public interface INotificationsApi
    {
        /// <summary>
        /// Refit fills the route placeholder from the argument of the same name.
        /// </summary>
        [Get("/installations/{installId}")]
        Task<Installation> GetInstallation(string installId);

        [Get("/installations/{installId}/alarm")]
        Task<Models.Alarm> GetAlarm(string installId);

        [Post("/registrations")]
        Task<DeviceRegistration> Register([Body]Installation installation);

        /// <summary>
        /// The alarm is sent as the request body and the reply is read as a plain string.
        /// </summary>
        [Post("/installations/alarm")]
        Task<string> SaveAlarm(Models.Alarm alarm);
    }
}
