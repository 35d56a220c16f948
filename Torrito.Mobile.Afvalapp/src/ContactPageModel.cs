/*
 * Shows the contact text as HTML in a web view, backed by the Akavache local cache.
 * GetAndFetchLatest returns the cached copy and, as the predicate decides, a fresh copy from the
 * regional API. Each result becomes a web source through the base helper and is applied on the
 * main thread, updating IsLoading and HasData. Every appearance reloads the text and logs an
 * analytics event with the region key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Torrito.Mobile.Afvalapp.Models;
using Plugin.Connectivity;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using Akavache;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Torrito.Mobile.Afvalapp.Interfaces;
using Torrito.Mobile.Afvalapp.Helpers;
namespace Torrito.Mobile.Afvalapp
{
    public class ContactPageModel : BasePageModel
    {
        private HtmlWebViewSource content;

        public HtmlWebViewSource Content { 
            get { return content; } 
            set
            {
                if (Equals(content, value)) return;
                content = value;
                RaisePropertyChanged(nameof(Content));
            }
        }

        public ContactPageModel()
        {
            // The page starts in its loading state with no data, until the first result or error
            // arrives.
            IsLoading = true;
            HasData = false;
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            GetAndRefreshData();
            Analytics.TrackEvent(LogKeys.ContactOpened, new Dictionary<string, string>
            {
                {"RegionKey", Settings.RegionKey},
            });
        }

        public void GetAndRefreshData(bool force = false)
        {
            IsLoading = true;
            
            // The predicate gets the cached entry's timestamp. When offline it never refetches.
            // Otherwise it refetches when force is set or the entry is over a minute old: stored
            // 30 seconds ago means no fetch, stored 2 minutes ago means a fetch.
            BlobCache.LocalMachine.GetAndFetchLatest("contact",
                () => GetRemoteContactAsync(),
                offset =>
                {
                    if (!CrossConnectivity.Current.IsConnected)
                        return false;

                    var elapsed = DateTimeOffset.Now - offset;
                    return force || elapsed > new TimeSpan(0, 1, 0);
                })
            .Subscribe(contact =>
            {
                HtmlWebViewSource html = null;
                // A null result, whether from being offline or an empty list, clears the content
                // and sets HasData to false.
                if (contact != null)
                    html = CreateHtmlSource(contact.ContentHtml);

                // Property changes are sent to the main thread, since the subscription can deliver
                // results on another thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Content = html;
                    IsLoading = false;
                    HasData = contact != null;
                });
            },
            // A failed fetch leaves the shown and cached text as it was.
            ex => Device.BeginInvokeOnMainThread(() =>
            {
                IsLoading = false;
                HasData = Content != null;
            }));
        }

        private async Task<ApplicationText> GetRemoteContactAsync()
        {
            try
            {
                // Returns null when offline; an error is rethrown, so the cache keeps its text.
                if (!CrossConnectivity.Current.IsConnected)
                    return null;

                // The indicator is shown only when a request is actually made. The finally block
                // hides it again even when the exception is rethrown.
                ShowNetworkActivityIndicator();

                var api = new RegionalApi();
                var items = await api.GetTextsByType(ApplicationTextType.Contact, App.Language);

                return items.Count > 0 ? items.FirstOrDefault() : null;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                HideNetworkActivityIndicator();
            }
        }
    }
}
