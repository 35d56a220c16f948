/*
 * Shows the cities covered by the chosen category and asks whether the user's city is among them.
 * Yes opens the report form in a new modal navigation stack that receives the category. No shows
 * an alert naming the category, clears the overview's skip flag and returns to the root page. Each
 * instance subscribes to ReportCancelled so that a cancelled report also pops this stack back to
 * root.
 */
using Torrito.Mobile.Afvalapp.Helpers;
using Torrito.Mobile.Afvalapp.Models;
using Torrito.Mobile.Afvalapp.Resx;
using Acr.UserDialogs;
using FormsToolkit;
using FreshMvvm;
using Microsoft.AppCenter.Analytics;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using System;

namespace Torrito.Mobile.Afvalapp
{
    public class ReportCityPageModel : BasePageModel
    {
        private bool openingPage = false;

        private UserReportCategory category;

        public ICommand PressedYesCommand
        {
            get
            {
                return new Command(async (arg) => await PressedYes(), (arg) => !openingPage);
            }
        }

        public ICommand PressedNoCommand
        {
            get
            {
                return new Command(async (arg) => await PressedNo(), (arg) => !openingPage);
            }
        }

        public ReportCityPageModel()
        {
            // The key is cleared before subscribing, so the handler registered here replaces
            // earlier ones instead of adding to them.
            MessagingService.Current.Unsubscribe(MessageKeys.ReportCancelled);

            MessagingService.Current.Subscribe(MessageKeys.ReportCancelled, (messageService) =>
            {
                CoreMethods.PopToRoot(true);
            });
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            if (initData != null)
            {
                // Input of any type other than UserReportCategory leaves category null, so the
                // event reports 0 cities and Items is empty.
                category = initData as UserReportCategory;

                var amountOfCities = 0;

                if(category != null && category.Cities != null)
                {
                    amountOfCities = category.Cities.Count;
                }

                Analytics.TrackEvent(LogKeys.ReportCityOpened,
                          new Dictionary<string, string> { { "AmountOfItems", amountOfCities.ToString() }, { "RegionKey", Torrito.Mobile.Afvalapp.Helpers.Settings.RegionKey } });
            }
        }

        public string ExplanationText
        {
            get
            {
                // The plural text is used only for two or more cities; zero, one or a missing list
                // all get the singular text.
                if(category != null && category.Cities != null && category.Cities.Count > 1)
                {
                    return AppResources.MunicipalityExplanation;
                }

                return AppResources.MunicipalityExplanationSingular;
            }
        }

        public List<City> Items
        {
            get
            {
                return category?.Cities ?? new List<City>();
            }
        }

        private async Task PressedYes()
        {
            // Guards against a second tap while the report form is still being pushed.
            if (openingPage)
            {
                return;
            }

            // The flag is raised before the push and lowered only after it has been awaited, so
            // taps during the push are ignored.
            openingPage = true;

            if (category != null)
            {
                // The resolver builds the report page with the category as its initData. It is
                // wrapped in its own navigation container, so the form runs in a separate stack
                // whose bar color comes from the MainBarColor resource.
                var page = FreshPageModelResolver.ResolvePageModel<ReportPageModel>(category);
                var navigationContainer = new FreshNavigationContainer(page);
                var reportPageModel = page.BindingContext as ReportPageModel;
                navigationContainer.BarBackgroundColor = ThemeColor.FromResource("MainBarColor");
                await this.CoreMethods.PushNewNavigationServiceModal(navigationContainer, reportPageModel, true);
            }

            openingPage = false;
        }

        private async Task PressedNo()
        {
            // This reads category.CategoryName directly, so it relies on Init having received a
            // UserReportCategory.
            var message = string.Format(AppResources.CategoryNotAvailableMessage, category.CategoryName);
            await UserDialogs.Instance.AlertAsync(message, AppResources.CategoryNotAvailableTitle, AppResources.Ok);

            // Sets the static SkipUpdateDataOnViewAppear flag on ReportOverviewPageModel to false
            // before popping to root.
            ReportOverviewPageModel.SkipUpdateDataOnViewAppear = false;

            await CoreMethods.PopToRoot(true);
        }
    }
}
