/*
 * Offers the 24 whole hours as alarm times and returns the tapped hour to the calling page. Init
 * reads the caller's current hour from init data into CurrentItem and rebuilds Hours so only that
 * hour is marked enabled. Setting SelectedItem records an analytics event with the hour and region
 * key, then pops this page model with the hour as an int.
 */
using System.Collections.Generic;
using FreshMvvm;
using Microsoft.AppCenter.Analytics;
using Refit;
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Models;
using Torrito.Mobile.Afvalapp.Resx;

namespace Torrito.Mobile.Afvalapp
{
	public class PickTimePageModel : BasePageModel
	{
        /// <summary>
        /// Defaults to 0, so without init data the 00:00 entry is the one marked enabled.
        /// </summary>
        private int _currentItem;

        public List<AlarmTimeSetting> Hours
        {
            get => _hours;
            set
            {
                if (Equals(_hours, value))
                {
                    return;
                }

                _hours = value;
                RaisePropertyChanged(nameof(Hours));
            }
        }

        public int CurrentItem
        {
            get => _currentItem;
            set
            {
                if (_currentItem == value)
                {
                    return;
                }

                _currentItem = value;
                RaisePropertyChanged(nameof(CurrentItem));
            }
        }

        private List<AlarmTimeSetting> _hours = new List<AlarmTimeSetting>();
		private AlarmTimeSetting _selectedItem;

        public AlarmTimeSetting SelectedItem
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
                Analytics.TrackEvent(LogKeys.TimePicked, new Dictionary<string, string>() {
                   { "Time", _selectedItem.Value.ToString() },
                   { "RegionKey", Settings.RegionKey }
               });

                // Update the preselect in the calling page and go back
                CoreMethods.PopPageModel(value.Value);
			}
        }

        public PickTimePageModel()
		{
            Hours = new List<AlarmTimeSetting>();
		}

        public override void Init(object initData)
        {
            base.Init(initData);

            // Preselect
            if (initData != null)
            {
                // initData must be a boxed int; any other type throws on this unboxing cast.
                CurrentItem = (int)initData;
            }

            Hours.Clear();
            // Builds one entry per hour from 0 through 23; for example, i = 7 gives Value 7 and,
            // after padding to two digits, Title "07:00".
            for (int i = 0; i < 24; i++)
            {
                Hours.Add(new AlarmTimeSetting()
                {
                    IsEnabled = i == CurrentItem,
                    Value = i,
                    Title = i.ToString().PadLeft(2, '0') + ":00",
                });
            }
        }
    }
}
