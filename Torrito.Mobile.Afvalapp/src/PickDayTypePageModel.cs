/*
 * Presents three alarm day offsets (same day, one day before, two days before) and returns the one
 * the user taps to the page that opened it. Init takes the caller's current DayType as init data
 * and stores it in CurrentItem. It then rebuilds DayTypes so only the matching entry has IsEnabled
 * set. Setting SelectedItem logs an analytics event with the chosen type and region key, then pops
 * this page model with that DayType as the return value.
 */
using System;
using System.Collections.Generic;
using FreshMvvm;
using Microsoft.AppCenter.Analytics;
using Refit;
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Models;
using Torrito.Mobile.Afvalapp.Resx;

namespace Torrito.Mobile.Afvalapp
{
	public class PickDayTypePageModel : BasePageModel
	{
        /// <summary>
        /// Defaults to SameDay, so when Init gets null init data the SameDay entry is the one
        /// marked enabled.
        /// </summary>
        private DayType _dayType = DayType.SameDay;

        public List<AlarmDayTypeSetting> DayTypes
        {
            get => _dayTypes;
            set
            {
                if (Equals(_dayTypes, value))
                {
                    return;
                }

                _dayTypes = value;
                RaisePropertyChanged(nameof(DayTypes));
            }
        }

        public DayType CurrentItem
        {
            get => _dayType;
            set
            {
                if (_dayType == value)
                {
                    return;
                }

                _dayType = value;
                RaisePropertyChanged(nameof(CurrentItem));
            }
        }

        private List<AlarmDayTypeSetting> _dayTypes = new List<AlarmDayTypeSetting>();
		private AlarmDayTypeSetting _selectedItem;

        public AlarmDayTypeSetting SelectedItem
        {
			get => _selectedItem;
			set
			{
                if (Equals(_selectedItem, value))
                {
                    return;
                }

                _selectedItem = value;
                RaisePropertyChanged(nameof(SelectedItem));
                // The analytics event is sent before the pop, so it records the tapped type even
                // though the page closes right after.
                Analytics.TrackEvent(LogKeys.DayTypePicked, new Dictionary<string, string>() {
                   { "DayType", _selectedItem.Type.ToString() },
                   { "RegionKey", Settings.RegionKey }
               });

                // Update the preselect in the calling page and go back
                CoreMethods.PopPageModel(value.Type);
			}
        }

        public PickDayTypePageModel()
		{
            DayTypes = new List<AlarmDayTypeSetting>();
		}

        public override void Init(object initData)
        {
            base.Init(initData);

            // Preselect
            if (initData != null)
            {
                // Unboxing cast: initData must be a boxed DayType, or this throws
                // InvalidCastException.
                CurrentItem = (DayType)initData;
            }

            // The list is cleared and refilled in place, so the DayTypes setter and its change
            // notification do not run here; each entry's IsEnabled depends on CurrentItem as set
            // just above.
            DayTypes.Clear();
            DayTypes.Add(new AlarmDayTypeSetting()
            {
                IsEnabled = CurrentItem == DayType.SameDay,
                Type = DayType.SameDay,
                Title = AppResources.DayTypeSameDay
            });
            DayTypes.Add(new AlarmDayTypeSetting()
            {
                IsEnabled = CurrentItem == DayType.DayBefore,
                Type = DayType.DayBefore,
                Title = AppResources.DayType1DayAhead
            });
            DayTypes.Add(new AlarmDayTypeSetting()
            {
                IsEnabled = CurrentItem == DayType.TwoDaysBefore,
                Type = DayType.TwoDaysBefore,
                Title = AppResources.DayType2DaysAhead
            });
        }
    }
}
