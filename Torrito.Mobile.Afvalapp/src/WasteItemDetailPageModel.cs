/*
 * Copies a waste item's texts into four bindable properties, and raises change notifications only
 * when a value really differs. Remarks also drives the derived HasRemarks flag. Init either shows
 * an error for a null argument, or fills the fields and then records an analytics event with the
 * item's title and the stored region.
 */
using System;
using System.Collections.Generic;
using Torrito.Mobile.Afvalapp.Models;
using Torrito.Mobile.Afvalapp.Helpers;
using Analytics = Microsoft.AppCenter.Analytics.Analytics;
using Torrito.Mobile.Afvalapp.Resx;

namespace Torrito.Mobile.Afvalapp
{
    /// <summary>
    /// Shows how one waste item is handed in and why; all data comes from the WasteItem passed in.
    /// </summary>
    public class WasteItemDetailPageModel : BasePageModel
    {
        string _title;
        public string Title
        {
            get { return _title; }
            set 
            {
                // Ordinal comparison means a value that differs only in case still counts as a
                // change and is raised. An equal value, including null replaced by null, raises
                // nothing.
                if (string.Equals(_title, value, StringComparison.Ordinal))
                    return;
                
                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }
        
        string _handInThrough;
        public string HandInThrough
        {
            get { return _handInThrough; }
            set 
            {
                if (string.Equals(_handInThrough, value, StringComparison.Ordinal))
                    return;
                
                _handInThrough = value;
                RaisePropertyChanged(nameof(HandInThrough));
            }
        }
        
        string _becauseItIs;
        public string BecauseItIs
        {
            get { return _becauseItIs; }
            set 
            {
                if (string.Equals(_becauseItIs, value, StringComparison.Ordinal))
                    return;
                
                _becauseItIs = value;
                RaisePropertyChanged(nameof(BecauseItIs));
            }
        }

        string _remarks;
        public string Remarks
        {
            get { return _remarks; }
            set 
            {
                if (string.Equals(_remarks, value, StringComparison.Ordinal))
                    return;
                
                _remarks = value;
                // HasRemarks is computed from Remarks, so it is raised here as well.
                RaisePropertyChanged(nameof(HasRemarks));
                RaisePropertyChanged(nameof(Remarks));                
            }
        }

        /// <summary>
        /// False for both null and empty text, so whitespace-only remarks still count as present.
        /// </summary>
        public bool HasRemarks =>
            !string.IsNullOrEmpty(Remarks);

        public override void Init(object initData)
        {
            base.Init(initData);

            // Null only shows an error alert; the fields stay empty.
            if (initData == null)
            {
                MessagingUtils.SendErrorAlert(AppResources.CouldntLoadWasteItem);
                return;
            }

            // A non-null initData of another type gives null here and the next line throws.
            var wasteItem = initData as WasteItem;
            Title = wasteItem.Title;
            // An item with null or empty Remarks leaves HasRemarks false, and HasRemarks is
            // re-raised only when Remarks actually changes.
            Remarks = wasteItem.Remarks;
            HandInThrough = wasteItem.HandInThrough;
            BecauseItIs = wasteItem.BecauseItIs;
            
            // Reached only after every field is copied, so a null argument or a failed cast never
            // records an opening; the title goes to analytics exactly as stored on the item.
            Analytics.TrackEvent(LogKeys.WasteItemDetailOpened, new Dictionary<string, string> 
                {
                    { "Title", wasteItem.Title },
                    { "RegionKey", Settings.RegionKey }
                });
        }   
    }
}
