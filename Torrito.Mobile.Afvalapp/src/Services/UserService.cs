/*
 * Fetches user details by handing the given Civilian to a new NsiApi and returning its
 * VerifyCivilian result.
 */
using System.Threading.Tasks;
using Torrito.Mobile.Afvalapp.Models;

namespace Torrito.Mobile.Afvalapp.Services
{
    public static class UserService
    {
        public static async Task<Civilian> GetUserInfo(Civilian civilian)
        {
            var api = new NsiApi();
            return await api.VerifyCivilian(civilian);
        }
    }
}
