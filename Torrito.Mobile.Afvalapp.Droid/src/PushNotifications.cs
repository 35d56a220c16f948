/*
 * Android implementation of IPushNotifications, registered with the DependencyService.
 * RegisterDevice sends an installation record to the backend through NotificationsApi, tagged with
 * the app language and, when set, the region key. It keeps Settings.IsDeviceRemoteRegistered and
 * Settings.DeviceToken in step with the outcome. On every path it clears
 * Settings.IsRegisteringForPush and broadcasts PushSettingsChanged. The enabled checks only read
 * Settings.PushNotificationsEnabled on a background task.
 */
using System.Threading.Tasks;
using Android.App;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Plugin.Connectivity;
using FormsToolkit;
using Torrito.Mobile.Afvalapp;
using Torrito.Mobile.Afvalapp.Droid;
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Interfaces;
using Firebase.Iid;
using System.Collections.Generic;
using System;
using Settings = Torrito.Mobile.Afvalapp.Helpers.Settings;

[assembly: Dependency(typeof(PushNotifications))]
namespace Torrito.Mobile.Afvalapp.Droid
{
    public class PushNotifications : IPushNotifications
    {
        public bool IsDeviceRemoteRegistered => Settings.IsDeviceRemoteRegistered;
         
        public Task<bool> IsNativePushEnabled()
        {
            return Task.Run(() => Settings.PushNotificationsEnabled);
        }

        public void OpenSettings()
        {
        }

        /// <summary>
        /// Register device on the push notification platform
        /// </summary>
        /// <param name="deviceToken">FCM device token</param>
        /// <returns></returns>
        public async Task<bool> RegisterDevice(string deviceToken)
        {   
            try
            {
                var notificationsApi = new NotificationsApi();
                // The flag is cleared first, so it stays false on every path that does not reach a
                // confirmed registration.
                Settings.IsDeviceRemoteRegistered = false;

                // Ensures the device token that is sent to the backend is always up to date.
                var currentLanguage = App.Language;
                string fcmHandle = null;
                // Reading the current Firebase token may throw; the error is reported to App
                // Center Crashes and the passed token is kept.
                try
                {
                    fcmHandle = FirebaseInstanceId.Instance.Token;
                }
                catch (System.Exception ex)
                {
                    Crashes.TrackError(ex);
                }

                //if the devicetoken is different, it updates
                if (fcmHandle != null && !deviceToken.Equals(fcmHandle))
                {
                    // When the two differ, the token from FirebaseInstanceId takes precedence over
                    // the passed one and is stored right away.
                    deviceToken = fcmHandle;
                    Settings.DeviceToken = fcmHandle;
                }
                   

                // Without a connection nothing is sent and the result is false.
                if (CrossConnectivity.Current.IsConnected)
                {
                    Installation installation = new Installation { 
                                        InstallationId = Settings.InstallId,
                                        Platform = "gcm",
                                        PushChannel = deviceToken,
                                        Tags = new List<string>() { "lang:" + currentLanguage }
                                    };

                    if (!String.IsNullOrEmpty(Settings.RegionKey))
                    {
                        installation.Tags.Add("region:" + Settings.RegionKey);
                    }

                    var result = await notificationsApi.Register(installation);
                
                    // Success requires the backend to return an installation whose Id equals this
                    // install's id; only then are the registered flag and the token saved.
                    if (result != null && result.Id == Settings.InstallId)
                    {
                        Settings.IsDeviceRemoteRegistered = true;
                        Settings.DeviceToken = deviceToken;

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception)
            {
                // Any exception yields false, for example one thrown by Register, or a null
                // deviceToken meeting a non-null Firebase token.
                return false;
            }
            finally
            {
                Settings.IsRegisteringForPush = false;
                MessagingService.Current.SendMessage(MessageKeys.PushSettingsChanged);
            }
        }

        public Task<bool> RegisterForNotifications()
        {
            return Task.Run(() => Settings.PushNotificationsEnabled);
        }
    }
}
