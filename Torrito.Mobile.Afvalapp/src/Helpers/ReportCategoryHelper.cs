using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Torrito.Mobile.Afvalapp.Models;
using Plugin.Connectivity;
using Plugin.Permissions.Abstractions;
using Refit;
using Akavache;
using FormsToolkit;

namespace Torrito.Mobile.Afvalapp.Helpers
{
    /// <summary>
    /// Categories are cached under the key "userreportcategory"; a non-empty list sets
    /// Settings.AllowReports to true.
    /// </summary>
    public static class ReportCategoryHelper
    {
        /// <summary>
        /// Checks if the user can report and if there are any categories the user can report on
        /// sets the Settings.AllowReports flag
        /// </summary>
        /// <returns></returns>
        public async static Task<bool> IsReportingAllowedAsync(bool fetchCategoriesIfReportingAllowed)
        {
            // an optimistic approach that decreases the response time by *not* trying to fetch content if there is no connection
            if (!CrossConnectivity.Current.IsConnected)
            {
                // Offline, the stored AllowReports flag is returned as is, without checking the
                // cached categories.
                if (fetchCategoriesIfReportingAllowed)
                {
                    await GetReportCategoriesAsync();
                }
                return Settings.AllowReports;
            }

            if (fetchCategoriesIfReportingAllowed)
            {
                var categories = await GetReportCategoriesAsync();
                if (categories?.Count > 0)
                {
                    Settings.AllowReports = true;
                    return true;
                }
            }

            // Online with fetchCategoriesIfReportingAllowed false, the result is always false.
            return false;
        }

        public static bool IsReportingAllowed(bool fetchCategoriesIfReportingAllowed)
        {
            // Blocks the caller until the async check finishes.
            return Task.Run(async () => { return await IsReportingAllowedAsync(fetchCategoriesIfReportingAllowed); }).Result;
        }

        /// <summary>
        /// Gets the report categories as saved in the settings
        /// gets and saves them if they are not saved already
        /// </summary>
        /// <returns></returns>
        public static async Task<List<UserReportCategory>> GetReportCategoriesAsync()
        {
            // Without a city there is nothing to ask for, so the result is an empty list.
            if (Settings.CityId > 0)
            {
                try
                {
                    var blobCache = BlobCache.LocalMachine;
                    if (!CrossConnectivity.Current.IsConnected)
                    {
                        //return as fast as possible in the offline scenario
                        var didReceiveCallback = false; //flag to see when we can return
                        var cachedReportCategories = new List<UserReportCategory>();
                        // Offline, only the cache is read; a missing entry yields and stores an
                        // empty list.
                        blobCache.GetOrFetchObject("userreportcategory", async () => { return await GetEmptyUserReportCategoryList(); })
                            .Subscribe((_categories) =>
                            {
                                cachedReportCategories = _categories ?? new List<UserReportCategory>();
                                didReceiveCallback = true; //proceed to use the (possibly) obtained values
                            });

                        // Polls every 100 ms until the cache callback has run.
                        while (!didReceiveCallback)
                        {
                            //wait until we're allowed to exit
                            await Task.Delay(100);
                        }

                        if (cachedReportCategories.Any())
                        {
                            // Listeners are notified only when cached categories exist.
                            MessagingService.Current.SendMessage(MessageKeys.AllowReportingChanged);
                            MessagingService.Current.SendMessage(MessageKeys.RegionInformationChanged);
                        }
                        return cachedReportCategories;
                    }
                    bool didComplete = false; //flag to see when we can return
                    var fetchedOrCachedCategories = new List<UserReportCategory>();
                    // The subscription may fire twice, first with the cached list and then with
                    // the fresh one. The loop below waits until the cache has completed, so the
                    // returned list is the last one. AllowReports and ReportData are updated on
                    // each call.
                    blobCache.GetAndFetchLatest("userreportcategory",
                            async () => { return await GetRemoteUserReportCategoriesAsync(); }).Subscribe(_categories =>
                            {
                                // This may be null when the remote fetch returned null.
                                fetchedOrCachedCategories = _categories;
                                if (fetchedOrCachedCategories != null && fetchedOrCachedCategories.Any()) //if we dont have any categories (obviously) we wont be needing them
                                {
                                    Settings.AllowReports = true;

                                    App.ReportData = new ReportData
                                    {
                                        AllowedCategories = fetchedOrCachedCategories,
                                    };
                                }
                                else
                                {
                                    Settings.AllowReports = false;
                                    App.ReportData = new ReportData();
                                }
                            }, () => didComplete = true); //proceed to use the (possibly) obtained values
                    while (!didComplete)
                    {
                        //wait until we're allowed to exit
                        await Task.Delay(100);
                    }


                    return fetchedOrCachedCategories;

                }
                catch (ApiException ex)
                {
                    // A 404 means the region has no reporting, so it is disabled. Other API errors
                    // leave the flags as they were.
                    if (ex.StatusCode == HttpStatusCode.NotFound)
                    {
                        Settings.AllowReports = false;
                        App.ReportData = new ReportData();
                    }
                    return new List<UserReportCategory>();
                }
            }
            return new List<UserReportCategory>();
        }

        /// <summary>
        /// Used as the fallback when nothing is cached in the offline scenario.
        /// </summary>
        /// <returns></returns>
        public static async Task<List<UserReportCategory>> GetEmptyUserReportCategoryList()
        {
            // Exists only to give the cache an async factory.
            await Task.Delay(1);
            return new List<UserReportCategory>();
        }

        public static async Task<List<UserReportCategory>> GetRemoteUserReportCategoriesAsync()
        {
            try
            {
                // Offline, this falls back to the in-memory categories, or null when there are
                // none.
                if (!CrossConnectivity.Current.IsConnected)
                {
                    if (App.ReportData != null && App.ReportData.AllowedCategories != null)
                        return App.ReportData.AllowedCategories.ToList();
                    return null;
                }
                var api = new RegionalApi();
                return await api.GetUserReportCategories(Settings.CityId, App.Language);
            }
            catch (Exception e)
            {
                // A 404 from the regional API means no categories, giving an empty list rather
                // than null.
                if (e != null
                    && e.Message != null
                    && e.Message.Contains("404"))
                {
                    //this is the regional api response 
                    return new List<UserReportCategory>();
                }
                if (App.ReportData != null && App.ReportData.AllowedCategories != null)
                    return App.ReportData.AllowedCategories.ToList();
                return null;
            }
        }

        public static void GetReportCategories()
        {
            // Fire and forget; the result and any exceptions are not observed.
            Task.Run(async () => { return await GetReportCategoriesAsync(); });
        }

        public static string ToConcatenatedString(this List<UserReportCategory> categories)
        {
            var sb = new StringBuilder();
            foreach (var c in categories)
            {
                sb.Append(", " + c.CategoryName);
            }

            // Strips the leading ", " so A and B give "A, B".
            return sb.ToString().TrimStart(',').Trim();
        }

        public static string ToConcatenatedString(this IList<UserReportCategory> categories)
        {
            // Throws when categories is null, because the List overload enumerates it.
            var list = categories as List<UserReportCategory> ?? categories?.ToList();
            return list.ToConcatenatedString();
        }
    }
}
