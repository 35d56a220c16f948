using FormsToolkit;
using FreshMvvm;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
    /// <summary>
    /// The main page: the side menu (MenuPage) over the page added under each menu key. Choosing a
    /// menu entry shows the page added under its key and closes the menu.
    /// </summary>
    public class CustomNavigation : FreshMasterDetailNavigationContainer
    {
        public CustomNavigation()
        {
            // Only the newest main page answers the menu; an earlier one would switch its own,
            // no longer shown, pages.
            MessagingService.Current.Unsubscribe(MessageKeys.NavigationTriggered);
            MessagingService.Current.Subscribe<string>(MessageKeys.NavigationTriggered, (service, key) =>
            {
                if (Pages.TryGetValue(key, out var page))
                {
                    Detail = page;
                }

                IsPresented = false;
            });
        }

        protected override Page CreateMenuPage(string menuTitle, string menuIcon)
        {
            return FreshPageModelResolver.ResolvePageModel<MenuPageModel>();
        }
    }
}
