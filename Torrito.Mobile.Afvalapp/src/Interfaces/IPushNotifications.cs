/*
 * Contract for push setup that registers for notifications, registers a device token, checks
 * native push state and opens settings.
 */
using Torrito.Mobile.Afvalapp.Models;
using System.Threading.Tasks;

namespace Torrito.Mobile.Afvalapp.Interfaces
{
    public interface IPushNotifications
    {
        /// <summary>
        /// The async calls report success or state as a bool.
        /// </summary>
        Task<bool> RegisterForNotifications();

        Task<bool> RegisterDevice(string deviceToken);

        Task<bool> IsNativePushEnabled();

        bool IsDeviceRemoteRegistered { get; }

        void OpenSettings();
    }
}
