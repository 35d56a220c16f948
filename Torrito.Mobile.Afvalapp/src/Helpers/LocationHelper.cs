/*
 * Works out the app's current coordinates and stores them in Settings.CurrentLatitude and
 * Settings.CurrentLongitude. SetToCurrentPosition asks the GPS first. When that gives no position
 * it calls SetToHomeAddress, which geocodes the saved home address. If geocoding also gives
 * nothing, it falls back to the Constants defaults. The geocoding wrappers catch every exception
 * and return null, so callers must handle a null result as well as an empty one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Xamarin.Forms.Maps;

namespace Torrito.Mobile.Afvalapp.Helpers
{
    public static class LocationHelper
    {
        /// <summary>
        /// Sets the current location to the home address location (obtained with the postal code)
        /// </summary>
        public async static Task SetToHomeAddress()
        {
            // Only the first match is used. A null result (a caught geocoder exception) and an
            // empty result both end in SetToDefaultLocation.
            var positions = await GetPositionsForAddressAsync($"{Settings.Street} {Settings.HouseNr}, {Settings.Zipcode} {Settings.City}, The Netherlands");

            if (positions != null && positions.Any())
            {
                Settings.CurrentLatitude = positions.ToList()[0].Latitude;
                Settings.CurrentLongitude = positions.ToList()[0].Longitude;
            }
            else
                SetToDefaultLocation();
        }

        public async static Task<IEnumerable<string>> GetAddressesForPositionAsync(Xamarin.Forms.Maps.Position position)
        {
            try
            {
                var geocoder = new Geocoder();
                return await geocoder.GetAddressesForPositionAsync(position);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static async Task<IEnumerable<Xamarin.Forms.Maps.Position>> GetPositionsForAddressAsync(string address)
        {
            try
            {
                var geocoder = new Geocoder();
                return await geocoder.GetPositionsForAddressAsync(address);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Sets the settings location to the default location.
        /// </summary>
        public static void SetToDefaultLocation()
        {
            Settings.CurrentLatitude = Constants.LatitudeDefault;
            Settings.CurrentLongitude = Constants.LongitudeDefault;
        }

        /// <summary>
        /// Sets the current location to the current GPS position
        /// </summary>
        public async static Task SetToCurrentPosition()
        {
            var currentPosition = await GetCurrentPosition();

            if (currentPosition != null)
            {
                Settings.CurrentLatitude = currentPosition.Latitude;
                Settings.CurrentLongitude = currentPosition.Longitude;
            }
            else
                await SetToHomeAddress();
        }

        public async static Task<Plugin.Geolocator.Abstractions.Position> GetCurrentPosition()
        {
            // Waits at most 5 seconds, passes no cancellation token and asks for no heading. A
            // null result sends SetToCurrentPosition to the home address fallback.
            return await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(5), null, false);
        }

        public static double ConvertLatLongStringToDouble(string latLongString)
        {
            // Null or empty input gives 0. Text that fails to parse also gives 0, because TryParse
            // sets output to 0 on failure.
            if (string.IsNullOrEmpty(latLongString))
                return 0;

            var provider = new System.Globalization.CultureInfo("en-US");

            double output;
            // Commas become dots so both decimal styles parse under the en-US culture. For
            // example, "4,89" becomes "4.89" and parses to 4.89.
            double.TryParse(latLongString.Replace(",", "."), System.Globalization.NumberStyles.Float, provider, out output);
            return output;
        }
    }
}
