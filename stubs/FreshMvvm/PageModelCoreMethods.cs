// Stand-in for FreshMvvm's page model navigation (CoreMethods): pushes and pops through the page model's container.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FreshMvvm
{
    /// <summary>
    /// This stub has navigation only, while FreshMvvm's CoreMethods also offers alerts, action
    /// sheets and further push and pop overloads.
    /// </summary>
    public interface IPageModelCoreMethods
    {
        Task PushPageModel<T>(object data = null, bool modal = false, bool animate = true) where T : FreshBasePageModel, new();
        Task PopPageModel(object data = null, bool modal = false, bool animate = true);
        Task PopToRoot(bool animate = true);
        Task PushNewNavigationServiceModal(IFreshNavigationService newNavigationService, FreshBasePageModel basePageModel, bool animate = true);
        Task PopModalNavigationService(bool animate = true);
    }

    class PageModelCoreMethods : IPageModelCoreMethods
    {
        readonly FreshBasePageModel _pageModel;

        public PageModelCoreMethods(FreshBasePageModel pageModel)
        {
            _pageModel = pageModel;
        }

        public async Task PushPageModel<T>(object data = null, bool modal = false, bool animate = true) where T : FreshBasePageModel, new()
        {
            var page = FreshPageModelResolver.ResolvePageModel<T>(data);
            var pageModel = (FreshBasePageModel)page.BindingContext;
            pageModel.PreviousPageModel = _pageModel;
            pageModel.NavigationService = _pageModel.NavigationService;
            await _pageModel.NavigationService.PushPage(page, pageModel, modal, animate);
        }

        public async Task PopPageModel(object data = null, bool modal = false, bool animate = true)
        {
            await _pageModel.NavigationService.PopPage(modal, animate);
            if (data != null)
                _pageModel.PreviousPageModel?.ReverseInit(data);
        }

        public Task PopToRoot(bool animate = true)
        {
            return _pageModel.NavigationService.PopToRoot(animate);
        }

        public Task PushNewNavigationServiceModal(IFreshNavigationService newNavigationService, FreshBasePageModel basePageModel, bool animate = true)
        {
            basePageModel.PreviousPageModel = _pageModel;
            basePageModel.NavigationService = newNavigationService;
            newNavigationService.ParentService = _pageModel.NavigationService;
            return _pageModel.NavigationService.PushPage((Page)newNavigationService, null, true, animate);
        }

        public Task PopModalNavigationService(bool animate = true)
        {
            return _pageModel.NavigationService.ParentService.PopPage(true, animate);
        }
    }
}
