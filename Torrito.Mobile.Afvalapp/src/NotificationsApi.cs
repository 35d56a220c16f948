/*
 * Implements the notification service calls by building a Refit proxy for INotificationsApi on
 * each call and forwarding to it, so the class itself only owns the HTTP setup. Every proxy shares
 * one lazily built HttpClient, held in _httpClient, which fixes the base address, a 60-second
 * timeout, a JSON Accept header, Basic credentials and an API key header.
 */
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

        // The models carry Newtonsoft.Json attributes, so Refit (de)serializes with Newtonsoft.Json.
        static readonly RefitSettings RefitSettings = new RefitSettings(new NewtonsoftJsonContentSerializer());

        /// <summary>
        /// Each method makes a fresh Refit proxy but returns its task without awaiting, so any
        /// error reaches the caller unchanged when it awaits.
        /// </summary>
        public Task<Alarm> GetAlarm(string installId) => RestService.For<INotificationsApi>(CreateClient(), RefitSettings).GetAlarm(installId);

        public Task<Installation> GetInstallation(string installId)
        {
            return RestService.For<INotificationsApi>(CreateClient(), RefitSettings).GetInstallation(installId);
        }

        public Task<DeviceRegistration> Register(Installation installation)
        {
            return RestService.For<INotificationsApi>(CreateClient(), RefitSettings).Register(installation);
        }

        public Task<string> SaveAlarm(Alarm alarm)
        {
            return RestService.For<INotificationsApi>(CreateClient(), RefitSettings).SaveAlarm(alarm);
        }


        HttpClient CreateClient()
        {
            // Built once per instance. The Basic credentials come from Settings.ObjectCode and
            // Settings.WasteCardNr as read on this first call, and later calls reuse that header
            // as it is.
            if (_httpClient == null)
            {
                _httpClient = new HttpClient
                {
                    BaseAddress = new Uri(Constants.NotificationApiBaseUrl),
                    Timeout = TimeSpan.FromSeconds(60)
                };

                _httpClient.DefaultRequestHeaders.Accept.Clear();
                _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                var byteArray = Encoding.UTF8.GetBytes(Settings.ObjectCode + ":" + Settings.WasteCardNr);
                _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
                _httpClient.DefaultRequestHeaders.Add("API_KEY", ApiKeys.NotificationApiKey);
            }
            return _httpClient;
        }
    }
}
