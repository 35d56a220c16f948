/*
 * Fills the app's map controls with pins. It geocodes the saved home address into a pin and turns
 * WasteDisposal items into pins. It also manages pins of type SavedPin. Each pin-adding method
 * puts the same WasteDisposalPin instance into both map.WasteDisposalPins and map.Pins, so the two
 * collections stay in step. There are two overloads for each operation: one for WasteDisposalMap
 * and one for ReportLocationMap.
 */
using System;
using System.Linq;
using Xamarin.Forms.Maps;
using Plugin.Connectivity;
using Torrito.Mobile.Afvalapp.Resx;
using Microsoft.AppCenter.Crashes;
using Torrito.Mobile.Afvalapp.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torrito.Mobile.Afvalapp.Helpers
{
    public static class MapHelper
    {
        /// <summary>
        /// Adds the home pin to the map.
        /// </summary>
        public static async Task AddHomePin(WasteDisposalMap map)
        {
            // When offline, no geocoding is attempted and no home pin is added.
            if (!CrossConnectivity.Current.IsConnected)
            {
                return;
            }
            try
            {
                var geocoder = new Geocoder();
                var address = $"{Settings.Street} {Settings.HouseNr}, {Settings.Zipcode} {Settings.City}, The Netherlands";
                var positions = await geocoder.GetPositionsForAddressAsync(address);
                if (positions != null && positions.Any())
                {
                    // The first geocoder match becomes the pin. Its id is the fixed
                    // "home-location" and its type is "home". Existing pins are not checked, so
                    // calling this twice adds a second home pin.
                    var position = positions.ToList()[0];

                    var homeLocationPin = new WasteDisposalPin
                    {
                        PinId = "home-location",
                        Types = "home",
                        Label = AppResources.YourZipcode,
                        Position = new Position(position.Latitude, position.Longitude),
                        Type = PinType.Generic
                    };

                    map.WasteDisposalPins.Add(homeLocationPin);
                    map.Pins.Add(homeLocationPin);
                }
            }
            catch (Exception ex)
            {
                // Geocoding or pin errors are reported to App Center and swallowed, so the map is
                // simply shown without a home pin.
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Adds the home pin to the map.
        /// </summary>
        public static async Task AddHomePin(ReportLocationMap map)
        {
            // Same steps as the WasteDisposalMap overload, applied to the ReportLocationMap's pin
            // collections.
            if (!CrossConnectivity.Current.IsConnected)
            {
                return;
            }

            try
            {
                var geocoder = new Geocoder();
                var address =
                    $"{Settings.Street} {Settings.HouseNr}, {Settings.Zipcode} {Settings.City}, The Netherlands";
                var positions = await geocoder.GetPositionsForAddressAsync(address);
                if (positions != null && positions.Any())
                {
                    var position = positions.ToList()[0];

                    var homeLocationPin = new WasteDisposalPin
                    {
                        PinId = "home-location",
                        Types = "home",
                        Label = AppResources.YourZipcode,
                        Position = new Position(position.Latitude, position.Longitude),
                        Type = PinType.Generic
                    };

                    map.WasteDisposalPins.Add(homeLocationPin);
                    map.Pins.Add(homeLocationPin);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public static void AddWasteDisposalPins(WasteDisposalMap map, IEnumerable<WasteDisposal> items)
        {
            // A null or empty list returns before anything is cleared, so the pins already on the
            // map stay.
            if (items == null || !items.Any())
                return;

            // Both lists are cleared, so they keep holding the same pins.
            if (map.Pins != null)
                map.Pins.Clear();
            map.WasteDisposalPins.Clear();

            foreach (var item in items)
            {
                // PinId holds the item's Id as a string. Address joins the localized YouCanOffer
                // text with the item's description.
                var wasteDisposalPin = new WasteDisposalPin
                {
                    PinId = item.Id.ToString(),
                    Types = item.Description,
                    Label = item.Name,
                    Address = $"{AppResources.YouCanOffer} {item.Description}",
                    Position = new Position(item.LatitudeNumeric, item.LongitudeNumeric),
                    Type = PinType.Generic
                };

                map.WasteDisposalPins.Add(wasteDisposalPin);
                map.Pins.Add(wasteDisposalPin);
            }
        }


        public static void AddWasteDisposalPins(ReportLocationMap map, IEnumerable<WasteDisposal> items)
        {
            // Clears both lists before the empty check, so an empty result leaves the map without
            // pins, unlike the WasteDisposalMap overload.
            if (map.Pins != null)
                map.Pins.Clear();
            map.WasteDisposalPins.Clear();

            if (items == null || !items.Any())
                return;

            foreach (var item in items)
            {
                // This overload also copies the item's Code onto the pin.
                var wasteDisposalPin = new WasteDisposalPin
                {
                    PinId = item.Id.ToString(),
                    Types = item.Description,
                    Code = item.Code,
                    Label = item.Name,
                    Address = $"{AppResources.YouCanOffer} {item.Description}",
                    Position = new Position(item.LatitudeNumeric, item.LongitudeNumeric),
                    Type = PinType.Generic
                };

                map.WasteDisposalPins.Add(wasteDisposalPin);
                map.Pins.Add(wasteDisposalPin);
            }
        }

        public static void AddCustomPin(Map map, Pin pin, bool replacePin = true)
        {
            // A null map, null pin collection or null pin makes this a silent no-op.
            if (map == null || map.Pins == null || pin == null)
                return;

            //anticipate when the user has triple clicked (or more before the program responds on the click)
            if (map.Pins.Any(p => p.Type == PinType.SavedPin) && replacePin)
                RemoveCustomPins(map);

            // With replacePin true, every existing SavedPin is removed first, so repeated taps
            // leave one saved pin. With replacePin false, saved pins accumulate.
            map.Pins.Add(pin);
        }

        public static void RemoveCustomPins(Map map)
        {
            if (map == null || map.Pins == null)
                return;

            if (map.Pins.Any(pin => pin.Type == PinType.SavedPin))
            {
                // The matches are copied with ToList before removing. Removing from map.Pins while
                // the Where query is still enumerating it would break the enumeration.
                var pinsToRemove = map.Pins.Where(p => p.Type == PinType.SavedPin).ToList();
                foreach (var pin in pinsToRemove)
                {
                    map.Pins.Remove(pin);
                }
            }
        }
    }
}
