/*
 * Single-method contract that yields a base URL string on demand.
 */
namespace Torrito.Mobile.Afvalapp.Interfaces
{
    public interface IBaseUrl
    {
        string Get();
    }
}
