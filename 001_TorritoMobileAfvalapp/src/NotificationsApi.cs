using Refit;
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Models;
using System;
using System.Net.Http.Headers;
using System.Text;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Torrito.Mobile.Afvalapp
{
    public class NotificationsApi : INotificationsApi
    {

        HttpClient _httpClient;

        /// <summary>
        /// Each call wraps the one shared client in a new Refit proxy.
        /// </summary>
        public Task<Alarm> GetAlarm(string installId) => RestService.For<INotificationsApi>(CreateClient()).GetAlarm(installId);

        public Task<Installation> GetInstallation(string installId)
        {
            return RestService.For<INotificationsApi>(CreateClient()).GetInstallation(installId);
        }

        public Task<DeviceRegistration> Register(Installation installation)
        {
            return RestService.For<INotificationsApi>(CreateClient()).Register(installation);
        }

        public Task<string> SaveAlarm(Alarm alarm)
        {
            return RestService.For<INotificationsApi>(CreateClient()).SaveAlarm(alarm);
        }


        /// <summary>
        /// The client is built once and reused by every call. ObjectCode and WasteCardNr are read
        /// only on the first call, so later changes to those settings never reach this instance's
        /// requests.
        /// </summary>
        HttpClient CreateClient()
        {
            if (_httpClient == null)
            {
                _httpClient = new HttpClient
                {
                    BaseAddress = new Uri("https://app.wastecollector.example/notifications"),
                    Timeout = TimeSpan.FromSeconds(60)
                };

                _httpClient.DefaultRequestHeaders.Accept.Clear();
                _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // The Basic credentials are the UTF-8 pair "ObjectCode:WasteCardNr". For
                // ObjectCode "A1" and card "42", the header carries the Base64 of "A1:42".
                var byteArray = Encoding.UTF8.GetBytes(Settings.ObjectCode + ":" + Settings.WasteCardNr);
                _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
                _httpClient.DefaultRequestHeaders.Add("API_KEY", "YOUR_NOTIFICATIONS_API_KEY");
            }
            return _httpClient;
        }
    }
}
