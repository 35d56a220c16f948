/*
 * Shows an about text as HTML, read from the local Akavache cache and refreshed from the regional
 * text API. Each time the page appears, GetAndRefreshData asks BlobCache for the cached "about"
 * entry and lets a predicate decide whether GetRemoteAboutAsync fetches a newer one. Each value
 * that arrives becomes an HtmlWebViewSource, applied on the main thread together with IsLoading
 * and HasData. Content, IsLoading and HasData are the state the view binds to.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Akavache;
using Microsoft.AppCenter.Analytics;
using Plugin.Connectivity;
using Torrito.Mobile.Afvalapp.Models;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
  public class AboutPageModel : BasePageModel
  {
    private HtmlWebViewSource content;
    public HtmlWebViewSource Content
    {
      get => content;
      set {
        // Skips the change notification when the same source is assigned again.
        if (Equals(content, value))
        {
          return;
        }

        content = value;
        RaisePropertyChanged();
      }
    }

    public AboutPageModel()
    {
      // Starts in the loading state with no data, so the view shows progress until the first
      // cached or fetched value arrives.
      IsLoading = true;
      HasData = false;
    }

    public override void Init(object initData)
    {
      base.Init(initData);
    }

    protected override void ViewIsAppearing(object sender, EventArgs e)
    {
      base.ViewIsAppearing(sender, e);
      // Returns before any data arrives, since results come later through the subscription, so the
      // analytics event is sent straight away.
      GetAndRefreshData();

      Analytics.TrackEvent(LogKeys.AboutOpened, new System.Collections.Generic.Dictionary<string, string> { { "RegionKey", Helpers.Settings.RegionKey } });
    }
    
    public void GetAndRefreshData(bool force = false)
    {
      IsLoading = true;

      // GetAndFetchLatest can emit twice: first the cached value, then the fetched one when the
      // predicate allows a fetch; the subscription below handles each emission.
      BlobCache.LocalMachine.GetAndFetchLatest("about", GetRemoteAboutAsync, offset =>
                                      {
                                        if (!CrossConnectivity.Current.IsConnected)
                                        { 
                                          return false;
                                        }
                                      
                                        // offset is when the entry was cached. A fetch needs a
                                        // connection and either force or an entry older than one
                                        // minute: cached 45 seconds ago gives false unless force
                                        // is set, while cached 90 seconds ago gives true.
                                        var elapsed = DateTimeOffset.Now - offset;
                                        return force || elapsed > new TimeSpan(0, 1, 0);
                                      }).Subscribe(text =>
                                                     {
                                                       // A null text leaves html null, which clears Content
                                                       // and sets HasData false.
                                                       HtmlWebViewSource html = null;
                                                       if (text != null)
                                                       {
                                                         html = CreateHtmlSource(text.ContentHtml, "padding: 15px;");
                                                       }
                                      
                                                       // The subscriber can run off the UI thread, so the
                                                       // bound properties are set on the main thread.
                                                       Device.BeginInvokeOnMainThread(() =>
                                                       {
                                                         Content = html;
                                                         IsLoading = false;
                                                         HasData = text != null;
                                                       });
                                                     },
                                                     // A failed fetch leaves the shown and cached text as it was.
                                                     ex => Device.BeginInvokeOnMainThread(() =>
                                                     {
                                                       IsLoading = false;
                                                       HasData = Content != null;
                                                     }));
    }

    private async Task<ApplicationText> GetRemoteAboutAsync()
    {
      try
      {
        if (!CrossConnectivity.Current.IsConnected)
        {
          return null;
        }
        
        // The finally block hides the indicator on every exit, including the early return and a
        // rethrown error.
        ShowNetworkActivityIndicator();
        var api = new RegionalApi();
        // Requests the About texts in App.Language; only the first one in the list is kept.
        var texts = await api.GetTextsByType(ApplicationTextType.About, App.Language);
        // Returns null on an empty result or on no connection, which leaves HasData false; an
        // error is rethrown, so the cache keeps its text.
        return texts.Count > 0 ? texts.FirstOrDefault() : null;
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
