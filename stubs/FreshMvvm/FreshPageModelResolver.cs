// Stand-in for FreshMvvm's FreshPageModelResolver: finds page XPage for page model XPageModel by name.
using System;
using Xamarin.Forms;

namespace FreshMvvm
{
    public static class FreshPageModelResolver
    {
        public static Page ResolvePageModel<T>(object initData = null) where T : FreshBasePageModel, new()
        {
            // The page model is made with new T(), not resolved from FreshMvvm's IoC container.
            var pageModel = new T();
            var pageModelType = typeof(T);
            var pageName = pageModelType.FullName.Replace("PageModel", "Page");
            var pageType = pageModelType.Assembly.GetType(pageName)
                ?? throw new InvalidOperationException("No page " + pageName + " for " + pageModelType.FullName);

            var page = (Page)Activator.CreateInstance(pageType);
            pageModel.WireEvents(page);
            pageModel.CoreMethods = new PageModelCoreMethods(pageModel);
            pageModel.Init(initData);
            page.BindingContext = pageModel;
            return page;
        }
    }
}
