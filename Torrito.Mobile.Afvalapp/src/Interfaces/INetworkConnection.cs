/*
 * Holds a single IsBusy flag that callers both read and set.
 */
namespace Torrito.Mobile.Afvalapp.Interfaces
{
    public interface INetworkConnection
    {
        bool IsBusy { get; set; }
    }
}
