/*
 * Checks hibernation state asynchronously and opens its settings screen.
 */
using System.Threading.Tasks;

namespace Torrito.Mobile.Afvalapp.Interfaces
{
    public interface IHibernationSettings
    {
        Task<bool> HibernationIsActive();
        void OpenHibernationSettings();
    }
}
