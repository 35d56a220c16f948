/*
 * Registers with the Xamarin.Forms DependencyService an IStatusBarManager whose ResetStatusBar
 * does nothing on Android.
 */
using Xamarin.Forms;
using Torrito.Mobile.Afvalapp.Droid;
using Torrito.Mobile.Afvalapp.Interfaces;


[assembly: Dependency(typeof(StatusBarManager))]
namespace Torrito.Mobile.Afvalapp.Droid
{
    public class StatusBarManager : IStatusBarManager
    {
        public void ResetStatusBar() { }
    }
}
