/*
 * A single call that puts the status bar back to its reset state.
 */
namespace Torrito.Mobile.Afvalapp.Interfaces
{
    public interface IStatusBarManager
    {
        void ResetStatusBar();
    }
}
