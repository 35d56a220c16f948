/*
 * Lets the user set a report's location on a map, either from a waste disposal pin or from a
 * freely tapped point. Street, house number and city are filled from reverse geocoding. Waste
 * disposal points come from an Akavache cache that is refetched under set rules, and each update
 * is announced with WasteDisposalsUpdated. On first appearance the model asks for location
 * permission, centers on the current position, the home address or a default, and then sends
 * ReportPositionAcquired. Saving pops the page with a LocationInfo; any other way of leaving sends
 * LocationCancelled, which is controlled by _dontCancelLocation.
 */
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Models;
using Torrito.Mobile.Afvalapp.Resx;
using Akavache;
using FormsToolkit;
using MvvmHelpers;
using Plugin.Connectivity;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Torrito.Mobile.Afvalapp
{
    public class ReportLocationPageModel : BasePageModel
    {
        /// <summary>
        /// Set once location lookup starts, and cleared by PersonalInformationChanged, so that only
        /// the next appearance loads data and location again.
        /// </summary>
        private bool pageInitialized = false;

        /// <summary>
        /// True only while a save is popping the page; ViewIsDisappearing reads it and then resets
        /// it.
        /// </summary>
        private bool _dontCancelLocation = false;

        /// <summary>
        /// The last pin received through ReportMapPinTapped; it is dropped once a custom location
        /// with positive coordinates is set.
        /// </summary>
        private WasteDisposalPin _tappedPin;

        private Position _customTappedLocation;

        public Position CustomTappedLocation
        {
            get => _customTappedLocation;
            set
            {
                if (value == _customTappedLocation)
                {
                    return;
                }

                _customTappedLocation = value;

                // SaveLocationCommand returns a new Command on each read, so raising it makes
                // bindings fetch a fresh command.
                RaisePropertyChanged(nameof(SaveLocationCommand));
                RaisePropertyChanged(nameof(CustomTappedLocation));

                // Only a point with a positive latitude and a positive longitude counts as a
                // custom tap. The (0,0) that a pin tap sets therefore keeps the pin, and points
                // with negative coordinates never replace it.
                if (value.Latitude > 0 && value.Longitude > 0)
                {
                    _tappedPin = null;
                }
            }
        }

        private bool hasLocationPermission;
        public bool HasLocationPermission
        {
            get => hasLocationPermission;
            set
            {
                if (hasLocationPermission == value)
                    return;

                hasLocationPermission = value;
                RaisePropertyChanged(nameof(HasLocationPermission));
            }
        }

        private ObservableRangeCollection<WasteDisposal> itemsSource;
        public ObservableRangeCollection<WasteDisposal> Items
        {
            get => itemsSource;
            set
            {
                if (Equals(itemsSource, value))
                    return;

                itemsSource = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        private bool isBusy;
        public bool IsBusy
        {
            get => isBusy;
            set
            {
                if (isBusy == value)
                    return;

                isBusy = value;
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        private string selectedStreet;
        public string SelectedStreet
        {
            get => selectedStreet;
            set
            {
                // An ordinal comparison, so a change in letter case still counts as a change; null
                // against null raises nothing.
                if (String.Equals(selectedStreet, value, StringComparison.Ordinal))
                {
                    return;
                }

                selectedStreet = value;

                RaisePropertyChanged(nameof(SaveLocationCommand));
                RaisePropertyChanged(nameof(SelectedStreet));
            }
        }

        private string selectedHouseNumber;
        public string SelectedHouseNumber
        {
            get => selectedHouseNumber;
            set
            {
                if (String.Equals(selectedHouseNumber, value, StringComparison.Ordinal))
                {
                    return;
                }

                selectedHouseNumber = value;

                RaisePropertyChanged(nameof(SaveLocationCommand));
                RaisePropertyChanged(nameof(SelectedHouseNumber));
            }
        }

        private string selectedCity;
        public string SelectedCity
        {
            get => selectedCity;
            set
            {
                if (String.Equals(selectedCity, value, StringComparison.Ordinal))
                {
                    return;
                }

                selectedCity = value;

                RaisePropertyChanged(nameof(SaveLocationCommand));
                RaisePropertyChanged(nameof(SelectedCity));
            }
        }

        public ICommand ShowCurrentLocationCommand
        {
            get
            {
                return new Command(async (arg) =>
                {
                    // Centers on the home address without checking permission, then tells the view
                    // the position is ready.
                    await LocationHelper.SetToHomeAddress();
                    MessagingCenter.Send(this, MessageKeys.ReportPositionAcquired);
                });
            }
        }

        public ICommand SaveLocationCommand
        {
            get
            {
                return new Command(SaveAndSendLocation);
            }
        }

        public ReportLocationPageModel()
        {
            Items = new ObservableRangeCollection<WasteDisposal>();

            // The loading state starts on, so the view shows its busy state until the first data
            // result or error arrives.
            IsLoading = true;
            HasData = false;

            MessagingService.Current.Subscribe(MessageKeys.PersonalInformationChanged, (messageService) =>
            {
                pageInitialized = false;
            });

            // The pin is stored first, and CustomTappedLocation is then reset to (0,0). Because
            // the setter clears the pin only for positive coordinates, the pin survives the reset.
            // A null pin also clears _tappedPin but leaves the address fields unchanged.
            MessagingService.Current.Subscribe<WasteDisposalPin>(MessageKeys.ReportMapPinTapped, async (messageService, pin) =>
            {
                _tappedPin = pin;

                CustomTappedLocation = new Position();

                if (pin != null)
                {
                    await SetAddressFields();
                }
            });
        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            if (!pageInitialized)
            {
                // Data is fetched only while the list is empty; the call is not awaited, because
                // it only subscribes to the cache.
                if (!Items.Any())
                {
                    GetAndRefreshData();
                }

                await GetCurrentLocation();
            }
        }

        private async Task GetCurrentLocation()
        {
            try
            {
                HasLocationPermission = false;

                // The flag is set before the permission prompt is awaited, so another appearance
                // during the prompt does not start a second lookup.
                pageInitialized = true;

                await PermissionsHelper.CheckAndGetPermission(Permission.Location,
                                                    async (permissionStatus) =>
                                                    {
                                                        if (permissionStatus == PermissionStatus.Granted)
                                                        {
                                                            HasLocationPermission = true;

                                                            // If the current position fails, the home address is
                                                            // used; the finally block sends
                                                            // ReportPositionAcquired even when that fallback
                                                            // throws as well.
                                                            try
                                                            {
                                                                await LocationHelper.SetToCurrentPosition();
                                                            }
                                                            catch (Exception)
                                                            {
                                                                await LocationHelper.SetToHomeAddress();
                                                            }
                                                            finally
                                                            {
                                                                MessagingCenter.Send(this, MessageKeys.ReportPositionAcquired);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            await LocationHelper.SetToHomeAddress();

                                                            MessagingCenter.Send(this, MessageKeys.ReportPositionAcquired);
                                                        }
                                                    });
            }
            catch (Exception)
            {
                // An exception that escapes the permission helper falls back to the default
                // location, so the view still gets its message.
                LocationHelper.SetToDefaultLocation();

                MessagingCenter.Send(this, MessageKeys.ReportPositionAcquired);
            }
        }

        public void GetAndRefreshData(bool force = false)
        {
            IsLoading = true;

            // reports locations will not be hold up to 12 or force
            BlobCache.LocalMachine.GetAndFetchLatest("wasteDisposals", GetRemoteWasteDisposalsAsync,
                (offset) =>
                {
                    //Only insert if we do have connictivity
                    if (!CrossConnectivity.Current.IsConnected)
                    {
                        // Offline, only the cached list is used.
                        return false;
                    }

                    //Always make sure we do have our data
                    if (Items.Count == 0)
                    {
                        // When connected and the list is empty, a fetch always runs.
                        return true;
                    }

                    // For example, data cached at 08:00 and checked at 21:00 is 13 hours old, so
                    // it is fetched again; at 19:00 it is 11 hours old and is fetched only when
                    // force is set.
                    var expired = (DateTimeOffset.Now - offset) > TimeSpan.FromHours(12);


                    return force || expired;
                }).Subscribe(wasteDisposals =>
                {
                    // The list and the loading flags change on the main thread; the update message
                    // is sent after ReplaceRange, so listeners read the new Items.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Items.ReplaceRange(wasteDisposals);

                        MessagingCenter.Send(this, MessageKeys.WasteDisposalsUpdated);

                        IsLoading = false;

                        HasData = Items.Count > 0;
                    });
                }, ex => Device.BeginInvokeOnMainThread(() => { MessagingCenter.Send(this, MessageKeys.WasteDisposalsUpdated); IsLoading = false; HasData = Items.Count > 0; }));
        }

        async Task<List<WasteDisposal>> GetRemoteWasteDisposalsAsync()
        {
            try
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    // Offline an empty list is returned; a failing call is passed on, so the
                    // cached list is kept.
                    return new List<WasteDisposal>();
                }

                ShowNetworkActivityIndicator();

                var nsiApi = new NsiApi();

                return await nsiApi.GetWasteDisposals();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // The finally block also runs on the offline return, where the indicator was never
                // shown.
                HideNetworkActivityIndicator();
            }
        }

        private async Task SetAddressFields()
        {
            if (_tappedPin == null)
                return;

            await SetAddressFields(_tappedPin.Position);
        }

        /// <summary>
        /// Only the first geocoded address is used. Android results are split on commas and iOS
        /// results on line breaks; on other platforms no field is filled.
        /// </summary>
        public async Task SetAddressFields(Position position)
        {
            IsBusy = true;

            var addresses = await LocationHelper.GetAddressesForPositionAsync(position);

            if (addresses != null && addresses.Any())
            {
                var address = addresses.First();

                if (Device.RuntimePlatform == Device.Android)
                {
                    SplitAddressAndFillFieldsForAndroid(address);
                }

                if (Device.RuntimePlatform == Device.iOS)
                {
                    SplitAddressAndFillFieldsForIos(address);
                }
            }

            IsBusy = false;
        }

        /// <summary>
        /// An address without commas goes whole into the street field, and the city and house
        /// number are emptied.
        /// </summary>
        private void SplitAddressAndFillFieldsForAndroid(string address)
        {
            var addressSplit = address.Split(',');

            if (addressSplit.Length == 1)
            {
                ClearAddressFields();
                SelectedStreet = address;
                return;
            }

            SplitAddressAndFillAddressFields(addressSplit);
        }

        private void SplitAddressAndFillFieldsForIos(string address)
        {
            var addressSplit = address.Split('\n');

            if (addressSplit.Length == 1)
            {
                ClearAddressFields();
                SelectedStreet = address;
                return;
            }

            SplitAddressAndFillAddressFields(addressSplit);
        }

        /// <summary>
        /// Expects parts in the order [street and number, postal code and city, ...]. With more
        /// than three parts, parts 1 to 3 are moved to slots 0 to 2, so the leading part is
        /// dropped. For example, "Shop, Main Street 12, 1234 AB Town, Country" is read as " Main
        /// Street 12" and " 1234 AB Town".
        /// </summary>
        private void SplitAddressAndFillAddressFields(string[] addressSplit)
        {
            if (addressSplit.Length > 3)
            {
                Array.Copy(addressSplit, 1, addressSplit, 0, 3);
            }

            // Reached with exactly two parts: street and house number get placeholders, and the
            // city is taken from the first part.
            if (addressSplit.Length < 3)
            {
                SelectedStreet = AppResources.UnknownStreetLabel;
                SelectedHouseNumber = AppResources.UnknownHouseNumberLabel;

                // Matches four or more digits, an optional space with up to two letters, and a
                // trailing space. For example, "1234 AB Town" loses "1234 AB " and leaves "Town".
                var regexPostalcode = new Regex(@"(\d{4,})( ?[a-zA-Z]{0,2}) ", RegexOptions.None);
                var matchPostalCode = regexPostalcode.Match(addressSplit[0]);

                if (matchPostalCode.Length > 0)
                {
                    SelectedCity = addressSplit[0].Replace(matchPostalCode.Groups[0].Value, " ")?.Trim();
                }
                else
                {
                    SelectedCity = addressSplit[0].Trim();
                }

                return;
            }

            if (addressSplit[0].Contains("Unnamed Road"))
            {
                // This clears the city too, but the city is filled again from the second part
                // below.
                ClearAddressFields();
                SelectedStreet = AppResources.UnknownStreetLabel;
                SelectedHouseNumber = AppResources.UnknownHouseNumberLabel;
            }
            else
            {
                // Empty entries are dropped, so the leading space left by a comma split is ignored
                // here.
                var streetHouseNumberSplit = addressSplit[0].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                // A single word is used untrimmed as the street, and the house number gets a
                // placeholder.
                if (streetHouseNumberSplit.Length == 1)
                {
                    ClearAddressFields();
                    SelectedStreet = addressSplit[0];
                    SelectedHouseNumber = AppResources.UnknownHouseNumberLabel;
                }
                else
                {
                    // A last word that starts with a digit is taken as the house number. For
                    // example, "Main Street 12a" gives number "12a" and street "Main Street";
                    // "Main Street" gives a placeholder number and street "Main Street".
                    if (Regex.IsMatch(streetHouseNumberSplit[streetHouseNumberSplit.Length - 1], @"^\d"))
                    {
                        SelectedHouseNumber = streetHouseNumberSplit[streetHouseNumberSplit.Length - 1];
                        // The emptied last slot still gets appended; its trailing space is
                        // trimmed below.
                        streetHouseNumberSplit[streetHouseNumberSplit.Length - 1] = string.Empty;
                    }
                    else
                    {
                        SelectedHouseNumber = AppResources.UnknownHouseNumberLabel;
                    }

                    var stringBuilder = new StringBuilder(streetHouseNumberSplit[0]);

                    for (var i = 1; i < streetHouseNumberSplit.Length; i++)
                    {
                        stringBuilder.Append($" {streetHouseNumberSplit[i]}");
                    }

                    SelectedStreet = stringBuilder.ToString().TrimEnd();
                }
            }

            // For three or more parts the city always comes from the second part, with the same
            // postal code removal as above.
            var regexCode = new Regex(@"(\d{4,})( ?[a-zA-Z]{0,2}) ");
            var matchCode = regexCode.Match(addressSplit[1]);

            if (matchCode.Length > 0)
            {
                SelectedCity = addressSplit[1].Replace(matchCode.Groups[0].Value, " ")?.Trim();
            }
            else
            {
                SelectedCity = addressSplit[1].Trim();
            }
        }

        private void ClearAddressFields()
        {
            SelectedCity = string.Empty;
            SelectedStreet = string.Empty;
            SelectedHouseNumber = string.Empty;
        }

        private string GetAddressFieldsAsString()
        {
            // Joins the fields with spaces, for example "Main Street 12 Town"; empty fields leave
            // double spaces.
            return $"{SelectedStreet} {SelectedHouseNumber} {SelectedCity}";
        }

        private void SaveAndSendLocation()
        {
            // Set before the pop, because the pop causes ViewIsDisappearing, which reads the flag.
            _dontCancelLocation = true;

            // A custom map tap takes priority over a tapped pin; with neither, nothing is sent, the
            // page stays open and a later exit counts as a cancellation again.
            if (CustomTappedLocation.Latitude > 0 && CustomTappedLocation.Longitude > 0)
            {
                SendNewLocation(CustomTappedLocation);
            }
            else if (_tappedPin != null)
            {
                SendNewLocation(_tappedPin.Position, _tappedPin.Code);
            }
            else
            {
                _dontCancelLocation = false;
            }
        }

        public void SendNewLocation(Position position, string wasteDisposalCode = "")
        {
            // FreshMvvm passes this data to the previous page model. X holds the longitude and Y
            // the latitude, and the code stays empty for a custom tap.
            CoreMethods.PopPageModel(new LocationInfo
            {
                Address = GetAddressFieldsAsString(),
                XCoordinate = position.Longitude,
                YCoordinate = position.Latitude,
                WasteDisposalCode = wasteDisposalCode
            }, false, true);
        }

        public void CancelLocation()
        {
            // The flag stays false here, so leaving this way also sends LocationCancelled.
            CoreMethods.PopPageModel(new LocationInfo { }, false, true);
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);

            if (!_dontCancelLocation)
            {
                MessagingService.Current.SendMessage(MessageKeys.LocationCancelled);
            }

            // Reset after every disappearance, so the next exit counts as a cancellation unless
            // another save sets the flag.
            _dontCancelLocation = false;
        }
    }
}
