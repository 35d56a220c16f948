/*
 * Lists the house-number additions for one address and returns the one the user picks. Init takes
 * the Civilian whose Zipcode and HouseNumber GetData sends to NsiApi. Each appearance reloads
 * Items, showing an empty addition under the localized no-addition label, then logs the count.
 * Picking an entry sets SelectedItem, which pops the page and hands the chosen pair back to the
 * previous page model.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using MvvmHelpers;
using Plugin.Connectivity;
using Refit;
using Torrito.Mobile.Afvalapp.Models;

namespace Torrito.Mobile.Afvalapp
{
	public class AdditionPageModel : BasePageModel
	{
	  private KeyValuePair<string, string> _selectedItem;
	  public KeyValuePair<string, string> SelectedItem
	  {
	    get => _selectedItem;

		set
		{
		  if (EqualityComparer<KeyValuePair<string, string>>.Default.Equals(_selectedItem, value))
		  { 
		    return;
		  }
		  
		  _selectedItem = value;
		  RaisePropertyChanged();
		  // Pops this page and passes the chosen pair as return data, so a selection closes the
		  // page; assigning the same pair again does nothing.
		  CoreMethods.PopPageModel(value);
		}
	  }

	  private Civilian _initData;

	  private ObservableRangeCollection<KeyValuePair<string, string>> items;
	  public ObservableRangeCollection<KeyValuePair<string, string>> Items
	  {
	    get => items;
	    set
	    {
	      if (Equals(items, value))
	      {
	        return;
	      }

	      items = value;
	      RaisePropertyChanged();
	    }
	  }
	  
		public AdditionPageModel()
		{
			IsLoading = true;
			HasData = false;
      Items = new ObservableRangeCollection<KeyValuePair<string, string>>();
		}

		public override void Init(object initData)
		{
			base.Init(initData);
			// Stays null when initData is not a Civilian. GetData reads its Zipcode and
			// HouseNumber directly, so Init must receive a Civilian before the page appears.
			_initData = initData as Civilian;
		}

		protected override async void ViewIsAppearing(object sender, EventArgs e)
		{
			base.ViewIsAppearing(sender, e);
			// Awaited so the analytics event reports the Items count after loading.
			await GetData();

		  if (_initData != null)
		  {
			Microsoft.AppCenter.Analytics.Analytics.TrackEvent(LogKeys.AdditionOpened, new System.Collections.Generic.Dictionary<string, string> { { "AmountOfAdditions", Items.Count.ToString() }, { "Zipcode", _initData.Zipcode.ToString() }, { "HouseNr", _initData.HouseNumber.ToString() }, { "RegionKey", Helpers.Settings.RegionKey } });
		  }
		}

	  public async Task GetData()
	  {
	    try
	    {
              // Without a connection Items keeps its previous contents, and HasData is computed
              // from them.
              if (CrossConnectivity.Current.IsConnected)
              {
                ShowNetworkActivityIndicator();

                var api = new NsiApi();
                var result = await api.GetAdditions(_initData.Zipcode, _initData.HouseNumber);
                
                var newData = new ObservableRangeCollection<KeyValuePair<string, string>>();
                foreach (var addition in result)
                {
                    // An empty addition keeps its empty key but gets the localized no-addition
                    // text as its display value.
                    if (string.IsNullOrEmpty(addition))
                    {
                      newData.Add(new KeyValuePair<string, string>(addition, Resx.AppResources.NoAddition));
                    }
                    else
                    {
                      newData.Add(new KeyValuePair<string, string>(addition, addition));
                    }
                }
                
                // ReplaceRange swaps the whole list in one change, so the view refreshes once.
                Items.ReplaceRange(newData);
              }

		        // A single entry with an empty key means the address has only the no-addition
		        // case, so there is nothing to pick. A result of [""] gives HasData false, while
		        // ["", "A"] gives two items and HasData true.
		        if (Items.Count == 1)
	          { 
	            if (Items[0].Key == string.Empty)
	            {
	                HasData = false;
	                return;
	            }
	          }
              
              HasData = Items.Count > 0;
         }
         catch (ApiException ex)
         {
	      // A 404 means no additions for the address. Other API errors leave HasData as it was,
	      // with the couldn't-load alert.
	      if (ex.StatusCode == HttpStatusCode.NotFound)
	        HasData = false;
	      else
	        Helpers.MessagingUtils.SendCouldntLoadAlert();
	      return;
	     }
	    catch (Exception)
	    {
	      Helpers.MessagingUtils.SendCouldntLoadAlert();
	    }
	     finally {
	      // Runs on every path, including the early return and the ApiException return, so the
	      // loading state ends.
	      IsLoading = false;
	      HideNetworkActivityIndicator();
	     }
	  }
	}
}
