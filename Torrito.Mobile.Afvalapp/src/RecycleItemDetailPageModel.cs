/*
 * Shows one application text, chosen by the RecycleItem passed at navigation, as HTML in a web
 * view. Init copies the item's Type and Title. Each time the view appears, GetAndRefreshData reads
 * the text from Akavache's local cache under a key built from Type. If a connection exists and the
 * cached copy is over a minute old, it also fetches a fresh one through RegionalApi. Every result
 * reaches the subscriber, which builds the HTML source and updates Content, IsLoading and HasData
 * on the main thread.
 */
using System;
using FreshMvvm;
using Microsoft.AppCenter.Analytics;
using Plugin.Connectivity;
using Refit;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Models;
using Torrito.Mobile.Afvalapp.Resx;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
	public class RecycleItemDetailPageModel : BasePageModel
	{
        private HtmlWebViewSource _content;
		private ApplicationTextType type;
        private string title;

        public HtmlWebViewSource Content
        {
            get => _content;
            set
            {
                if (Equals(_content, value))
                {
                    return;
                }

                _content = value;
                RaisePropertyChanged(nameof(Content));
            }
        }

        public ApplicationTextType Type
        {
            get => type;
            set
            {
                if (type == value)
                {
                    return;
                }

                type = value;
                RaisePropertyChanged(nameof(Type));
            }
        }

        public string Title
        {
			get => title;
			set
			{
                if (string.Equals(title, value, StringComparison.Ordinal))
                {
                    return;
                }

                title = value;
                RaisePropertyChanged(nameof(Title));
			}
        }

        public RecycleItemDetailPageModel()
		{
            // The page starts in the loading, no-data state until the first cache or remote result
            // arrives.
            IsLoading = true;
            HasData = false;
		}

        public override void Init(object initData)
        {
            base.Init(initData);

            // With null init data an alert is shown and Type keeps its default, so the later cache
            // lookup uses that default's key.
            if (initData == null)
            {
                MessagingUtils.SendErrorAlert(AppResources.CouldntLoadInfo);
                return;
            }

            RecycleItem recycleItem = initData as RecycleItem;
            Type = recycleItem.Type;
            Title = recycleItem.Title;
        }
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            GetAndRefreshData();
            Analytics.TrackEvent(LogKeys.RecycleItemDetailOpened, new Dictionary<string, string>() {
				{ "RegionKey", Settings.RegionKey }
			});
        }

        public void GetAndRefreshData(bool force = false)
        {
            IsLoading = true;

            // GetAndFetchLatest can deliver two values: the cached one first, then the fetched one
            // if the predicate allows a fetch. For example, an entry stored 30 seconds ago with
            // force false gives an elapsed time of 0:30, which is not over 1:00, so no fetch runs.
            BlobCache.LocalMachine.GetAndFetchLatest($"recycleItem_{Type.ToString()}", async () =>
            {
                return await GetRemoteApplicationTextAsync();
            }, (offset) =>
            {
                // Offline, the cached text is kept regardless of its age or of force.
                if (!CrossConnectivity.Current.IsConnected)
                {
                    return false;
                }

                TimeSpan elapsed = DateTimeOffset.Now - offset;
                return force || elapsed > new TimeSpan(0, 1, 0);
            }).Subscribe(text =>
            {
                // A null text, from an empty cache or a remote call that returned nothing, clears
                // Content and shows the no-data state.
                HtmlWebViewSource htmlSource = null;
                if (text != null)
                {
                    htmlSource = CreateHtmlSource(text.ContentHtml, "padding: 15px;");
                }

                // Subscription callbacks may arrive off the UI thread, so the bound properties are
                // set through the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Content = htmlSource;
                    IsLoading = false;
                    HasData = text != null;
                });
            },
            // A failed fetch leaves the shown and cached text as it was.
            ex => Device.BeginInvokeOnMainThread(() =>
            {
                IsLoading = false;
                // After an error the page shows data only if an earlier result already set
                // Content.
                HasData = Content != null;
            }));
        }

        /// <summary>
        /// Returns the first text of the requested type in the app language, or null when offline
        /// or when the API returns none; a null result is what gets cached.
        /// </summary>
        private async Task<ApplicationText> GetRemoteApplicationTextAsync()
        {
            try
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    return null;
                }

                ShowNetworkActivityIndicator();
                RegionalApi api = new RegionalApi();
                List<ApplicationText> remoteResult = await api.GetTextsByType(Type, App.Language);
                // ForceReload is reset after a successful API call, before the result count is
                // checked.
                ForceReload = false;

                if (remoteResult.Count > 0)
                {
                    return remoteResult.FirstOrDefault();
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                // Rethrown, so a failure keeps the cached text.
                throw;
            }
            finally
            {
                // Hides the activity indicator on every exit, including the offline return that
                // happens before it was shown.
                HideNetworkActivityIndicator();
            }
        }
    }
}
