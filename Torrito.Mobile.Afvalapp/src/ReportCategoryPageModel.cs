/*
 * Lets the user pick one report category from a list handed in at Init and then opens the city
 * page for it. The Items list and the selection state share one categories collection. Selecting
 * an item marks it and clears all items with a different ID, which turns ColorOfNextButton from
 * light gray to green. The open command pushes ReportCityPageModel with the selected category, or
 * shows an alert when nothing is selected. The openingPage flag stops a second push from starting
 * while one is in progress.
 */
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Models;
using Torrito.Mobile.Afvalapp.Resx;
using Acr.UserDialogs;
using FreshMvvm;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using System.Collections.ObjectModel;

namespace Torrito.Mobile.Afvalapp
{
    public class ReportCategoryPageModel : BasePageModel
    {
        private ObservableCollection<UserReportCategory> categories = new ObservableCollection<UserReportCategory>();

        private bool openingPage = false;

        public ICommand ItemSelectedCommand
        {
            get
            {
                return new Command(SelectCategory);
            }
        }

        public ICommand OpenCityCommand
        {
            get
            {
                // The CanExecute delegate reads openingPage, but no CanExecuteChanged is raised,
                // so OpenReportCityPage also checks the flag itself.
                return new Command(async (arg) => await OpenReportCityPage(), (arg) => !openingPage);
            }
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            // On null input the collection keeps its earlier contents and no analytics event is
            // sent.
            if (initData == null)
            {
                return;
            }

            // Only a List<UserReportCategory> is accepted; input of any other type leaves an empty
            // collection, and the event then reports "0" items.
            var passedCategories = initData as List<UserReportCategory>;

            if (passedCategories == null)
            {
                categories = new ObservableCollection<UserReportCategory>();
            }
            else
            {
                categories = new ObservableCollection<UserReportCategory>(passedCategories);
            }

            Analytics.TrackEvent(LogKeys.ReportCategoryOpened,
                          new Dictionary<string, string> { { "AmountOfItems", categories.Count.ToString() },
                                                           { "RegionKey", Torrito.Mobile.Afvalapp.Helpers.Settings.RegionKey }});
        }

        public ObservableCollection<UserReportCategory> Items
        {
            get
            {
                return categories ?? new ObservableCollection<UserReportCategory>();
            }
        }

        private void SelectCategory(object item)
        {
            if (item == null || categories == null)
            {
                return;
            }

            var selectedCategory = item as UserReportCategory;

            if (selectedCategory == null)
            {
                return;
            }

            // Single selection by ID: with IDs 1, 2 and 3, choosing 2 sets 2 to true and 1 and 3
            // to false. Another item sharing the chosen ID keeps its current state.
            selectedCategory.IsSelected = true;

            // ToList takes a snapshot of the filtered items before their flags are changed.
            foreach (var category in categories.Where(x => x.ID != selectedCategory.ID).ToList())
            {
                category.IsSelected = false;
            }

            // The button color is derived from the selection and has no setter, so the view is
            // told to read it again.
            RaisePropertyChanged(nameof(ColorOfNextButton));
        }

        private async Task OpenReportCityPage()
        {
            if (openingPage || categories == null)
            {
                return;
            }

            // If several items are somehow selected, the first one in list order is used.
            var selectedItem = categories.FirstOrDefault(x => x.IsSelected);

            if (selectedItem != null)
            {
                openingPage = true;
                // The category becomes the initData of ReportCityPageModel.Init, which reads its
                // Cities list.
                await CoreMethods.PushPageModel<ReportCityPageModel>(selectedItem, false, true);
                openingPage = false;
            }
            else
            {
                // With no selection the user gets an alert, and the page stays where it is.
                await UserDialogs.Instance.AlertAsync(AppResources.SelectAlertDescription, AppResources.SelectAlertTitle, AppResources.Ok);
            }
        }

        public Color ColorOfNextButton
        {
            get
            {
                if (!CategoryWasSelected)
                {
                    return Color.LightGray;
                }

                return Color.Green;
            }
        }

        /// <summary>
        /// True as soon as any one item has IsSelected set; false for an empty or null collection.
        /// </summary>
        private bool CategoryWasSelected
        {
            get
            {
                if (categories == null)
                {
                    return false;
                }

                foreach (var category in categories)
                {
                    if (category.IsSelected)
                    {
                        return true;
                    }
                }

                return false;
            }
        }
    }
}
