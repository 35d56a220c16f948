// Stand-in for FreshMvvm's navigation containers: a NavigationPage, and a flyout menu over one NavigationPage per added page model.
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FreshMvvm
{
    public interface IFreshNavigationService
    {
        /// <summary>The container that pushed this one modally; it pops it again.</summary>
        IFreshNavigationService ParentService { get; set; }

        Task PushPage(Page page, FreshBasePageModel model, bool modal = false, bool animate = true);
        Task PopPage(bool modal = false, bool animate = true);
        Task PopToRoot(bool animate = true);
    }

    public class FreshNavigationContainer : NavigationPage, IFreshNavigationService
    {
        /// <summary>
        /// This stub registers nothing and only gives the root page model this container, whereas
        /// FreshMvvm's container registers itself by name in its IoC container so that page models
        /// can find it.
        /// </summary>
        public FreshNavigationContainer(Page page) : base(page)
        {
            if (page.BindingContext is FreshBasePageModel pageModel)
                pageModel.NavigationService = this;
        }

        public IFreshNavigationService ParentService { get; set; }

        public Task PushPage(Page page, FreshBasePageModel model, bool modal = false, bool animate = true)
        {
            if (page.BindingContext is FreshBasePageModel pageModel && pageModel.NavigationService == null)
                pageModel.NavigationService = this;
            return modal ? Navigation.PushModalAsync(page, animate) : Navigation.PushAsync(page, animate);
        }

        public Task PopPage(bool modal = false, bool animate = true)
        {
            return modal ? Navigation.PopModalAsync(animate) : Navigation.PopAsync(animate);
        }

        public Task PopToRoot(bool animate = true)
        {
            return Navigation.PopToRootAsync(animate);
        }
    }

    public class FreshMasterDetailNavigationContainer : FlyoutPage, IFreshNavigationService
    {
        /// <summary>The containers of the added page models, by the title they were added under.</summary>
        protected Dictionary<string, FreshNavigationContainer> Pages { get; } = new Dictionary<string, FreshNavigationContainer>();

        public IFreshNavigationService ParentService { get; set; }

        public void Init(string menuTitle, string menuIcon = null)
        {
            Flyout = CreateMenuPage(menuTitle, menuIcon);
        }

        /// <summary>
        /// This gives an empty ContentPage, while FreshMvvm's menu lists the titles of the added
        /// pages and switches Detail when one is picked, so here the flyout cannot change pages.
        /// </summary>
        protected virtual Page CreateMenuPage(string menuTitle, string menuIcon)
        {
            return new ContentPage { Title = menuTitle, IconImageSource = menuIcon };
        }

        public void AddPage<T>(string title, object data = null) where T : FreshBasePageModel, new()
        {
            var container = new FreshNavigationContainer(FreshPageModelResolver.ResolvePageModel<T>(data));
            Pages[title] = container;
            if (Detail == null)
                Detail = container;
        }

        NavigationPage CurrentContainer => (NavigationPage)Detail;

        public Task PushPage(Page page, FreshBasePageModel model, bool modal = false, bool animate = true)
        {
            if (page.BindingContext is FreshBasePageModel pageModel && pageModel.NavigationService == null)
                pageModel.NavigationService = (IFreshNavigationService)CurrentContainer;
            return modal ? CurrentContainer.Navigation.PushModalAsync(page, animate) : CurrentContainer.PushAsync(page, animate);
        }

        public Task PopPage(bool modal = false, bool animate = true)
        {
            return modal ? CurrentContainer.Navigation.PopModalAsync(animate) : CurrentContainer.PopAsync(animate);
        }

        public Task PopToRoot(bool animate = true)
        {
            return CurrentContainer.PopToRootAsync(animate);
        }
    }
}
