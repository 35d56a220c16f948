/*
 * Builds the fixed legend for the map: one image and localized title per waste type, sorted by
 * title, with a home-position entry always placed first. Images are looked up under "Maps/", and
 * on Android their names get the "map_" prefix. Items holds anonymous objects, so the view must
 * bind to Image and Title by property name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torrito.Mobile.Afvalapp.Resx;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Torrito.Mobile.Afvalapp.Helpers;

namespace Torrito.Mobile.Afvalapp
{
    public class WasteDisposalLegendPageModel : BasePageModel
    {
        List<object> _items;
        public List<object> Items
        {
            get 
            {
                return _items;
            }
            set 
            {
                if (Equals(_items, value))
                    return;
                
                _items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        public WasteDisposalLegendPageModel()
        {
            // For example, glass resolves to "Maps/map_glas" on Android and to "Maps/glas" on
            // every other platform.
            var platformImagePrefix = string.Empty;
            if (Device.RuntimePlatform == Device.Android)                
                platformImagePrefix = "map_";
            
            var itemList = new List<object> 
            {
                new { Image = "Maps/" + platformImagePrefix + "blik", Title = AppResources.WasteTypeCan },
                new { Image = "Maps/" + platformImagePrefix + "gft", Title = AppResources.WasteTypeBio },
                new { Image = "Maps/" + platformImagePrefix + "glas", Title = AppResources.WasteTypeGlass },
                new { Image = "Maps/" + platformImagePrefix + "papier", Title = AppResources.WasteTypePaper },
                new { Image = "Maps/" + platformImagePrefix + "pmd", Title = AppResources.WasteTypePlastic },
                new { Image = "Maps/" + platformImagePrefix + "rest", Title = AppResources.WasteTypeGeneral },
                new { Image = "Maps/" + platformImagePrefix + "textiel", Title = AppResources.WasteTypeTextile },
                new { Image = "Maps/" + platformImagePrefix + "luiersinco", Title = AppResources.WasteTypeDiapers }
            };
            
            // Anonymous types can't be named inside the lambda, so Title is read through dynamic.
            // Sorting follows the localized strings, so the order can differ between languages.
            Items = itemList.OrderBy(o => ((dynamic)o).Title).ToList();
            // Inserted after sorting so the zipcode entry stays on top whatever its title is.
            Items.Insert(0, new { Image = $"Maps/" + platformImagePrefix + "home", Title = AppResources.YourZipcode }  );
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // Logged on every appearance, not only the first.
            Analytics.TrackEvent(LogKeys.WasteDisposalLegendOpened, new Dictionary<string, string> {{ "RegionKey", Settings.RegionKey }});
        }
    }
}
