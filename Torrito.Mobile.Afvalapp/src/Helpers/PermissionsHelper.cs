/*
 * Checks one runtime permission through Plugin.Permissions. If the permission is not yet granted,
 * it asks the user for it. The outcome is passed to the callback instead of being returned.
 */
using System;
using System.Threading.Tasks;
using Torrito.Mobile.Afvalapp.Models;
using Torrito.Mobile.Afvalapp.Resx;
using Plugin.Connectivity;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System.Net.Sockets;
using Akavache;

namespace Torrito.Mobile.Afvalapp.Helpers
{
    public static class PermissionsHelper
    {
        public async static Task CheckAndGetPermission(Permission requestedPermission,
            Action<PermissionStatus> permissionCallbackAction)
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(requestedPermission);
            if (status == PermissionStatus.Granted)
            {
                permissionCallbackAction.Invoke(PermissionStatus.Granted);
            }
            else
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { requestedPermission });

                // If the result dictionary lacks the requested permission, the callback is never
                // invoked. Callers cannot count on it running on every call.
                if (results.ContainsKey(requestedPermission))
                {
                    PermissionStatus pmStatus;
                    results.TryGetValue(requestedPermission, out pmStatus);
                    permissionCallbackAction.Invoke(pmStatus);
                }
            }
        }
    }
}
