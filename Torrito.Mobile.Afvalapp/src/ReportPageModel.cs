/*
 * Backs the form for creating a user report in one category. Init receives the category, and its
 * field settings decide which of location, photo and remarks are shown, which are required and
 * which titles get " *". The location comes back from the location page through ReverseInit, or is
 * cleared by the LocationCancelled message. The photo is taken or picked through the media plugin
 * and held until sending. The send command validates the fields, builds a UserReport from the form
 * and stored Settings, attaches the photo as base64 and the coordinates, and posts it through
 * RegionalApi. A successful send or a confirmed cancel closes the modal and sends ReportCancelled.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using FormsToolkit;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Refit;
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Interfaces;
using Torrito.Mobile.Afvalapp.Models;
using Torrito.Mobile.Afvalapp.Resx;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
    /// <summary>
    /// The bound properties all read _selectedCategory, _selectedLocation or the photo flag when
    /// asked, so the screen only shows a change after RaisePropertyChanged names the property; Init
    /// itself raises none.
    /// </summary>
    public class ReportPageModel : BasePageModel
    {
        #region Commands

        /// <summary>
        /// Each read of these command properties creates a new Command, so the _sendingReport and
        /// _openingPage flags, not the command instance, keep repeated taps from running the same
        /// operation twice.
        /// </summary>
        public ICommand SendCommand => new Command(async () =>
        {
            await ValidateAndSendReport();
        });

        public ICommand SelectLocationCommand => new Command(async () =>
        {
            await OpenLocationPage();
        });

        public ICommand SelectPhotoCommand => new Command(async () =>
         {
             await SelectOrMakePhoto();
         });

        public ICommand CancelCommand => new Command(() =>
         {
             CancelReport();
         });

        #endregion

        #region Private variables

        /// <summary>
        /// Set only in Init; while it is null every Show property is false, the titles are empty
        /// and validation asks only for a category.
        /// </summary>
        private UserReportCategory _selectedCategory;
        /// <summary>
        /// Holds a location only when both coordinates are above zero; null means no usable
        /// location.
        /// </summary>
        private LocationInfo _selectedLocation;
        /// <summary>
        /// Sending looks at DidSelectPhoto, not at this field; a later failed attempt clears the
        /// flag but leaves the earlier file here.
        /// </summary>
        private MediaFile _selectedPhoto;
        /// <summary>
        /// True only while the location page is being pushed, so a second tap in that time is
        /// ignored.
        /// </summary>
        private bool _openingPage;
        /// <summary>
        /// True from the first step of sending until the outcome is known; a second tap meanwhile
        /// returns at once.
        /// </summary>
        private bool _sendingReport;
        private bool _didSelectPhoto;

        #endregion

        #region Constructor

        public ReportPageModel()
        {
            // Subscribing here means each new form instance takes over the LocationCancelled
            // handler from the previous one.
            SubscribeToMessagingService();
        }

        #endregion

        #region Overrides

        public override void Init(object initData)
        {
            base.Init(initData);

            // Without init data the category stays null, so the form shows its placeholders and
            // validation asks for a category.
            if (initData == null)
            {
                return;
            }

            // The as cast gives null for any other type of init data, with the same effect as no
            // data.
            _selectedCategory = initData as UserReportCategory;

            // The analytics event needs the category name as a property value, so nothing is
            // tracked without one.
            if (_selectedCategory == null || _selectedCategory.CategoryName == null)
            {
                return;
            }

            Analytics.TrackEvent(LogKeys.ReportCreateOpened, new System.Collections.Generic.Dictionary<string, string>
            {
                { "CategoryName", _selectedCategory.CategoryName },
                { "RegionKey", Settings.RegionKey }
            });
        }

        /// <summary>
        /// Only a LocationInfo returned by a popped page is used; any other data goes to the base
        /// class unchanged.
        /// </summary>
        public override void ReverseInit(object returnedData)
        {
            if (returnedData is LocationInfo location)
            {
                UpdateLocation(location);
            }

            base.ReverseInit(returnedData);
        }

        private void SubscribeToMessagingService()
        {
            // Unsubscribing first keeps only this form's handler, so earlier forms are released. When
            // the location page is cancelled, the current location is dropped rather than kept.
            MessagingService.Current.Unsubscribe(MessageKeys.LocationCancelled);
            MessagingService.Current.Subscribe(MessageKeys.LocationCancelled, (x) =>
            {
                _selectedLocation = null;
                this.RaisePropertyChanged("LocationValue");
            });
        }

        #endregion

        #region Public properties / page bindings

        #region Visibilities

        /// <summary>
        /// Any field setting other than NotUsed shows the field.
        /// </summary>
        public bool ShowLocation => _selectedCategory != null && _selectedCategory.GpsLocationField != FormFieldConfiguration.NotUsed;

        public bool ShowLocationOrPhoto => ShowLocation || ShowPhoto;

        public bool ShowComments => _selectedCategory != null && _selectedCategory.RemarksField != FormFieldConfiguration.NotUsed;

        public bool ShowPhoto => _selectedCategory != null && _selectedCategory.PhotoField != FormFieldConfiguration.NotUsed;

        #endregion

        #region Trigger flags

        /// <summary>
        /// The setter also raises PhotoValue because that text is derived from this flag; an
        /// unchanged value raises nothing.
        /// </summary>
        public bool DidSelectPhoto
        {
            get => _didSelectPhoto;
            private set
            {
                if (_didSelectPhoto == value)
                {
                    return;
                }

                _didSelectPhoto = value;
                this.RaisePropertyChanged("PhotoValue");
                this.RaisePropertyChanged("DidSelectPhoto");
            }
        }

        #endregion

        /// <summary>
        /// True when at least one of the three fields is Required, and false without a category.
        /// </summary>
        public bool HasRequiredFields => _selectedCategory != null && (_selectedCategory.GpsLocationField == FormFieldConfiguration.Required || _selectedCategory.PhotoField == FormFieldConfiguration.Required || _selectedCategory.RemarksField == FormFieldConfiguration.Required);

        public string LocationTitle
        {
            get
            {
                if (_selectedCategory != null)
                {
                    // A Required location gives the Location resource followed by " *", for
                    // example "Location *"; any other setting gives the plain text.
                    return _selectedCategory.GpsLocationField != FormFieldConfiguration.Required ? AppResources.Location : AppResources.Location + " *";
                }
                return string.Empty;
            }
        }

        public string PhotoTitle
        {
            get
            {
                if (_selectedCategory != null)
                {
                    return _selectedCategory.PhotoField != FormFieldConfiguration.Required ? AppResources.Photo : AppResources.Photo + " *";
                }
                return string.Empty;
            }
        }

        public string CommentsTitle
        {
            get
            {
                if (_selectedCategory != null)
                {
                    return _selectedCategory.RemarksField != FormFieldConfiguration.Required ? AppResources.Remarks : AppResources.Remarks + " *";
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Falls back to NewReport when the category is missing or its name is empty, whereas
        /// CategoryValue returns the name even when it is empty.
        /// </summary>
        public string TitleText
        {
            get
            {
                if (_selectedCategory != null && !string.IsNullOrEmpty(_selectedCategory.CategoryName))
                {
                    return _selectedCategory.CategoryName;
                }
                return AppResources.NewReport;
            }
        }

        public string CategoryValue
        {
            get
            {
                if (_selectedCategory != null)
                {
                    return _selectedCategory.CategoryName;
                }
                return AppResources.SelectCategory;
            }
        }

        /// <summary>
        /// Three cases: no location gives the SelectLocation prompt, a blank address gives
        /// UnknownAddress, otherwise the address itself.
        /// </summary>
        public string LocationValue
        {
            get
            {
                if (_selectedLocation == null)
                {
                    return AppResources.SelectLocation;
                }
                if (!string.IsNullOrWhiteSpace(_selectedLocation.Address))
                {
                    return _selectedLocation.Address;
                }
                return AppResources.UnknownAddress;
            }
        }

        public string PhotoValue => DidSelectPhoto ? AppResources.AddedPhoto : AppResources.SelectPhoto;

        private string _remarks;

        public string Remarks
        {
            get { return _remarks; }
            set
            {
                // Ordinal comparison treats two nulls as equal, so binding the same text back
                // raises no change.
                if (string.Equals(_remarks, value, StringComparison.Ordinal))
                {
                    return;
                }

                _remarks = value;
                this.RaisePropertyChanged("Remarks");
            }
        }

        /// <summary>
        /// Uses the category's own remarks limit, and Constants.DefaultRemarksFieldLength only
        /// while no category is set.
        /// </summary>
        public int MaxCommentsLength => _selectedCategory != null ? _selectedCategory.RemarksFieldLimit : Constants.DefaultRemarksFieldLength;

        #endregion

        #region Functions

        /// <summary>
        /// Connectivity is checked before the flag is set, so the offline alert leaves the flag
        /// unchanged and the next tap can try again.
        /// </summary>
        private async System.Threading.Tasks.Task OpenLocationPage()
        {
            if (_openingPage)
            {
                return;
            }

            if (!CrossConnectivity.Current.IsConnected)
            {
                await UserDialogs.Instance.AlertAsync(AppResources.NoInternetText, AppResources.ErrorOccurredTitle, "Ok");
                return;
            }

            _openingPage = true;

            // The chosen location arrives later through ReverseInit, not as a result of this call.
            await CoreMethods.PushPageModel<ReportLocationPageModel>(true);

            Analytics.TrackEvent(LogKeys.ReportLocationOpened, new System.Collections.Generic.Dictionary<string, string>
            {
                { "RegionKey", Settings.RegionKey }
            });

            _openingPage = false;
        }

        /// <summary>
        /// Shows an action sheet with camera and gallery choices; anything other than the cancel
        /// label continues, and a result matching neither choice still clears the photo and logs an
        /// empty choice.
        /// </summary>
        private async System.Threading.Tasks.Task SelectOrMakePhoto()
        {
            var selectOption = await UserDialogs.Instance.ActionSheetAsync(AppResources.AddPhotoActionSheetTitle, AppResources.CancelLabel, null,
                                                                            null,
                                                                            AppResources.TakePhotoActionSheetLabel,
                                                                            AppResources.PickPhotoActionSheetLabel);

            if (selectOption == AppResources.CancelLabel)
            {
                return;
            }

            // Clearing the flag before the attempt means a cancelled or failed attempt leaves the
            // form without a photo, even if one was chosen earlier.
            DidSelectPhoto = false;
            var choiceOption = string.Empty;

            if (selectOption == AppResources.TakePhotoActionSheetLabel)
            {
                choiceOption = "Camera";
                await TakeNewPhoto();
                // The status bar is reset after the media screen closes, on both branches.
                DependencyService.Get<IStatusBarManager>().ResetStatusBar();
            }
            else if (selectOption == AppResources.PickPhotoActionSheetLabel)
            {
                choiceOption = "Gallery";
                await PickExistingPhoto();
                DependencyService.Get<IStatusBarManager>().ResetStatusBar();
            }

            Analytics.TrackEvent(LogKeys.ReportPhotoOpened, new System.Collections.Generic.Dictionary<string, string>
            {
                { "CameraOrGallery", choiceOption },
                { "RegionKey", Settings.RegionKey }
            });
        }

        /// <summary>
        /// Both coordinates must be strictly positive; for example X 0 with any Y clears the
        /// location, and the form shows the SelectLocation prompt again.
        /// </summary>
        private void UpdateLocation(LocationInfo location)
        {
            if (location.XCoordinate > 0 && location.YCoordinate > 0)
            {
                _selectedLocation = location;
            }
            else
            {
                _selectedLocation = null;
            }

            this.RaisePropertyChanged("LocationValue");
        }

        /// <summary>
        /// Order is guard, validation, loading dialog, report building, photo encoding, then the
        /// API call; every exit path clears _sendingReport.
        /// </summary>
        private async System.Threading.Tasks.Task ValidateAndSendReport()
        {
            if (_sendingReport == true)
            {
                return;
            }

            // Set before validation so that taps during the alert or loading dialog are ignored.
            _sendingReport = true;

            string validationMessage = ValidateForm();

            if (!string.IsNullOrEmpty(validationMessage))
            {
                // This alert is not awaited, so the flag is cleared while the message is still
                // shown.
                UserDialogs.Instance.Alert(validationMessage, null, AppResources.Ok);
                _sendingReport = false;
                return;
            }

            UserDialogs.Instance.ShowLoading(AppResources.SendReport);

            // ReporterAddress joins the Settings parts with single spaces, but the house number
            // and its addition have none between them: Street "S", HouseNr "12", addition "b",
            // City "C" give "S 12b C".
            var report = new UserReport
            {
                UserReportCategoryId = _selectedCategory.ID,
                ReporterObjectCode = Settings.ObjectCode,
                ReportRemarks = Remarks,
                ReportState = UserReportStatus.Reported,
                ReporterAddress = Settings.Street + " " + Settings.HouseNr + Settings.HouseNrAddition + " " + Settings.City,
                ReportGpsAddress = _selectedLocation?.Address,
                InstallationId = Settings.InstallId,
                CityId = Settings.CityId,
                DeviceLanguage = Settings.CurrentLanguage,
                ReporterSubjectCode = Settings.SubjectCode
            };

            if (DidSelectPhoto)
            {
                // The photo goes inline as base64 and is always labelled JPEG. A photo file that
                // can no longer be read fails the send, and the form stays open.
                try
                {
                    report.Photo = await ConvertSelectedPhotoIntoBase64();
                }
                catch (Exception)
                {
                    await UserDialogs.Instance.AlertAsync(AppResources.SendReportError, AppResources.ErrorOccurredTitle, "Ok");
                    UserDialogs.Instance.HideLoading();
                    _sendingReport = false;
                    return;
                }
                report.PhotoMimeType = "image/jpeg";
                report.HasPhoto = true;
            }

            // Coordinates are sent as strings, and an empty WasteDisposalCode is sent as null.
            if (_selectedLocation != null)
            {
                report.XCoordinate = _selectedLocation.XCoordinate.ToString();
                report.YCoordinate = _selectedLocation.YCoordinate.ToString();
                report.WasteDisposalCode = string.IsNullOrEmpty(_selectedLocation.WasteDisposalCode) ? null : _selectedLocation.WasteDisposalCode;
            }

            try
            {
                // Reset before the send, as the confirmed cancel also does, so
                // ReportOverviewPageModel sees the flag false whatever the outcome.
                ReportOverviewPageModel.SkipUpdateDataOnViewAppear = false;

                var api = new RegionalApi();
                UserReport createdReport = null;

                // This catch takes every exception from the call, ApiException included; returning
                // here still runs the finally below, which hides the loading dialog.
                try
                {
                    createdReport = await api.SendUserReport(report);
                }
                catch (Exception)
                {
                    await UserDialogs.Instance.AlertAsync(AppResources.ReportSendFailure, AppResources.ErrorOccurredTitle);
                    _sendingReport = false;
                    return;
                }

                // A null result counts as a failure and the form stays open for another try.
                if (createdReport == null)
                {
                    await UserDialogs.Instance.AlertAsync(AppResources.ReportSendFailure, AppResources.ErrorOccurredTitle);
                }
                else
                {
                    // A created report closes the modal form and sends the same ReportCancelled
                    // message as a confirmed cancel.
                    CoreMethods.PopModalNavigationService(true);
                    MessagingService.Current.SendMessage(MessageKeys.ReportCancelled);
                }

                _sendingReport = false;
            }
            catch (ApiException)
            {
                await UserDialogs.Instance.AlertAsync(AppResources.SendReportError, AppResources.ErrorOccurredTitle, "Ok");
            }
            finally
            {
                // Runs on every path out of the outer try, so the loading dialog never stays up
                // and the guard flag is always cleared.
                UserDialogs.Instance.HideLoading();
                _sendingReport = false;
            }
        }

        private string ValidateForm()
        {
            // An empty result means the form is valid; without a category only that is asked for.
            // Messages are joined by "\n". For example, a missing location and missing remarks
            // give "SelectLocationAlert\nFillInRemarkAlert".
            string errorMessages = string.Empty;

            if (_selectedCategory == null)
            {
                return AppResources.SelectCategory;
            }

            var errorCount = 0;
            if (_selectedLocation == null && _selectedCategory.GpsLocationField == FormFieldConfiguration.Required)
            {
                errorMessages += AppResources.SelectLocationAlert;
                errorCount++;
            }

            if (!DidSelectPhoto && _selectedCategory.PhotoField == FormFieldConfiguration.Required)
            {
                if (errorCount > 0)
                {
                    errorMessages += "\n";
                }

                errorCount++;

                errorMessages += AppResources.SelectPhotoAlert;
            }

            if (string.IsNullOrEmpty(Remarks) || Remarks.TrimStart().Length == 0)
            {
                if (_selectedCategory.RemarksField == FormFieldConfiguration.Required)
                {
                    if (errorCount > 0)
                    {
                        errorMessages += "\n";
                    }

                    errorCount++;

                    errorMessages += AppResources.FillInRemarkAlert;
                }
            }

            return errorMessages;
        }

        /// <summary>
        /// Checks that the plugin, the camera and photo capture are all available before opening
        /// the camera; if any is missing, only an alert is shown.
        /// </summary>
        private async System.Threading.Tasks.Task TakeNewPhoto()
        {
            if (!Plugin.Media.CrossMedia.IsSupported || !Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
            {
                await UserDialogs.Instance.AlertAsync(AppResources.CameraNotSupportedLabel);
                return;
            }

            // The media plugin is initialised before each capture.
            await CrossMedia.Current.Initialize();

            try
            {
                // The photo is capped at 1200 pixels on its longer side at quality 50, taken with
                // the rear camera and not saved to the album.
                var photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    AllowCropping = false,
                    CompressionQuality = 50,
                    SaveToAlbum = false,
                    MaxWidthHeight = 1200,
                    DefaultCamera = CameraDevice.Rear
                });

                // A null photo, as when the camera screen is closed without a shot, shows an alert
                // and keeps the flag cleared.
                if (photo == null)
                {
                    await UserDialogs.Instance.AlertAsync(AppResources.TakePhotoFailedLabel);
                    return;
                }

                DidSelectPhoto = true;
                _selectedPhoto = photo;
            }
            catch (MediaPermissionException)
            {
                await UserDialogs.Instance.AlertAsync(AppResources.MissingCameraPermissions);
                // After the permission alert the app settings screen opens so the camera
                // permission can be granted.
                CrossPermissions.Current.OpenAppSettings();
            }
        }

        /// <summary>
        /// Works like TakeNewPhoto but picks from the gallery with the same size and quality
        /// limits, and asks for storage rather than camera permission.
        /// </summary>
        private async System.Threading.Tasks.Task PickExistingPhoto()
        {
            if (!CrossMedia.IsSupported || !CrossMedia.Current.IsPickPhotoSupported)
            {
                await UserDialogs.Instance.AlertAsync(AppResources.PickPhotoNotSupportedLabel);
                return;
            }

            await CrossMedia.Current.Initialize();

            try
            {
                var photo = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    CompressionQuality = 50,
                    MaxWidthHeight = 1200
                });

                if (photo == null)
                {
                    await UserDialogs.Instance.AlertAsync(AppResources.PickPhotoFailedLabel);
                    return;
                }

                // The flag is set before the file is stored, and its setter updates PhotoValue on
                // screen.
                DidSelectPhoto = true;
                _selectedPhoto = photo;
            }
            catch (MediaPermissionException)
            {
                await UserDialogs.Instance.AlertAsync(AppResources.MissingStoragePermissions);
                CrossPermissions.Current.OpenAppSettings();
            }
        }

        /// <summary>
        /// Reads the whole file into one buffer sized by the stream length and returns it as
        /// base64; with no photo or no path it returns an empty string, which the send still uses.
        /// </summary>
        private async System.Threading.Tasks.Task<string> ConvertSelectedPhotoIntoBase64()
        {
            if (_selectedPhoto == null || string.IsNullOrEmpty(_selectedPhoto.Path))
            {
                return string.Empty;
            }

            // On iOS the stream with the image rotated for external storage is used, so the sent
            // bytes follow that rotated stream; other platforms send the file stream as stored.
            if (Device.RuntimePlatform == Device.iOS)
            {
                using (var stream = _selectedPhoto.GetStreamWithImageRotatedForExternalStorage())
                {
                    var bytes = new byte[stream.Length];
                    await stream.ReadAsync(bytes, 0, (int)stream.Length);
                    return Convert.ToBase64String(bytes);
                }
            }

            using (var stream = _selectedPhoto.GetStream())
            {
                var bytes = new byte[stream.Length];
                await stream.ReadAsync(bytes, 0, (int)stream.Length);
                return Convert.ToBase64String(bytes);
            }
        }

        /// <summary>
        /// Asks for confirmation first; choosing No leaves the form and its entries untouched.
        /// </summary>
        public void CancelReport()
        {
            UserDialogs.Instance.Confirm(new ConfirmConfig
            {
                Message = AppResources.ReportCancelPrompt,
                CancelText = AppResources.No,
                OkText = AppResources.Yes,
                OnAction = (cancel) =>
                {
                    // The callback receives true only when the Yes button is chosen.
                    if (!cancel)
                    {
                        return;
                    }

                    ReportOverviewPageModel.SkipUpdateDataOnViewAppear = false;
                    CoreMethods.PopModalNavigationService(true);
                    // Sent after popping the modal, the same message as a successful send.
                    MessagingService.Current.SendMessage(MessageKeys.ReportCancelled);
                }
            });
        }

        #endregion
    }
}
