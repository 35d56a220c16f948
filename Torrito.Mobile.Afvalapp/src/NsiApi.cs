/*
 * Wraps the NSI service: each public method builds a Refit proxy for INsiApi over an HttpClient
 * and awaits the matching call. Most calls go through the cached client from CreateClient, which
 * sends the NSI API key and Basic credentials built from the stored object code and waste card
 * number. VerifyCivilian works differently: it uses a throwaway client with the API key but no
 * Authorization header, and turns a Refit ApiException into a null result.
 */
using Refit;
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Models;
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Text;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Torrito.Mobile.Afvalapp
{
    public class NsiApi : INsiApi
    {

        HttpClient _httpClient;

        // The models carry Newtonsoft.Json attributes, so Refit (de)serializes with Newtonsoft.Json.
        static readonly RefitSettings RefitSettings = new RefitSettings(new NewtonsoftJsonContentSerializer());

        public async Task<List<WasteCollection>> GetWasteCollections()
        {
            var api = RestService.For<INsiApi>(CreateClient(), RefitSettings);
            return await api.GetWasteCollections();
        } 

        public async Task<List<WasteCalendarType>> GetWasteCalendarTypes(string objectCode, int year)
        {
            var api = RestService.For<INsiApi>(CreateClient(), RefitSettings);
            return await api.GetWasteCalendarTypes(objectCode, year);
        }

        public async Task<List<string>> GetAdditions(string zipCode, int houseNr)
        {
            var api = RestService.For<INsiApi>(CreateClient(), RefitSettings);
            return await api.GetAdditions(zipCode, houseNr);
        }

        /// <summary>
        /// Returns null when the server answers with an error status, since Refit raises
        /// ApiException for those. Other failures, such as a timeout or a lost connection, still
        /// throw.
        /// </summary>
        public async Task<Civilian> VerifyCivilian(Civilian civilianToValidate)
        {
            try
            {
                // The await stays inside the using block so the client is disposed only after the
                // response has been read. Returning the task unawaited would dispose the client
                // mid-request.
                using (var httpClient = CreateUnauthenticatedClient())
                {
                    var api = RestService.For<INsiApi>(httpClient, RefitSettings);
                    return await api.VerifyCivilian(civilianToValidate);
                }
            }
            catch (ApiException)
            {
                return null;
            }
        }

        public async Task<List<WasteCalendar>> GetWasteCalendarsByYear(int year)
        {
            var api = RestService.For<INsiApi>(CreateClient(), RefitSettings);
            return await api.GetWasteCalendarsByYear(year);
        }

        public async Task<List<WasteCalendar>> GetWasteCalendars()
        {
            var api = RestService.For<INsiApi>(CreateClient(), RefitSettings);
            return await api.GetWasteCalendars();
        }

        public async Task<List<WasteDisposal>> GetWasteDisposals()
        {
            var api = RestService.For<INsiApi>(CreateClient(), RefitSettings);
            return await api.GetWasteDisposals();
        }


        // Client that does not use authentication
        private HttpClient CreateUnauthenticatedClient()
        {
            // A new HttpClient is made on every call and never cached, so it never carries an
            // Authorization header, whatever state the shared client is in. The caller disposes it.
            var httpClient = new HttpClient
            {
                BaseAddress = new Uri(Constants.NsiApiBaseUrl),
                Timeout = TimeSpan.FromSeconds(60)
            };

            httpClient.DefaultRequestHeaders.Accept.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // Settings is not read here, so this client is the same whatever credentials are
            // stored.
            httpClient.DefaultRequestHeaders.Add("API_KEY", ApiKeys.NsiApiKey);
            return httpClient;
        }

        HttpClient CreateClient()
        {
            // Lazily built, then kept for the life of this instance. The Basic header is
            // "objectCode:wasteCardNr" in UTF-8, then Base64. It uses the values Settings holds on
            // this first call, so later changes to those settings do not reach it.
            if (_httpClient == null)
            {
                _httpClient = new HttpClient
                {
                    BaseAddress = new Uri(Constants.NsiApiBaseUrl),
                    Timeout = TimeSpan.FromSeconds(60)
                };

                _httpClient.DefaultRequestHeaders.Accept.Clear();
                _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                var byteArray = Encoding.UTF8.GetBytes(Settings.ObjectCode + ":" + Settings.WasteCardNr);
                _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
                _httpClient.DefaultRequestHeaders.Add("API_KEY", ApiKeys.NsiApiKey);
            }
            return _httpClient;
        }
    }
}
