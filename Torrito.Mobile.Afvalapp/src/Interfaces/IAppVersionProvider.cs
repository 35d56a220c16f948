/*
 * Exposes the running app's version as a read-only string.
 */
namespace Torrito.Mobile.Afvalapp.Interfaces
{
    public interface IAppVersionProvider
    {
        string AppVersion { get; }
    }
}
