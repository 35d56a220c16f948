// Stand-in for Plugin.Permissions: the phone's runtime permissions; a request is answered as the phone's user has chosen (allow, unless the phone is set to deny).
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static Permissions Current { get; } = new Permissions();
    }

    public class Permissions
    {
        readonly Dictionary<Permission, PermissionStatus> _statuses = new Dictionary<Permission, PermissionStatus>();

        /// <summary>Whether the phone's user allows a permission when asked.</summary>
        public bool UserAllows { get; set; } = true;

        /// <summary>Set when the app opened its settings screen.</summary>
        public bool AppSettingsOpened { get; private set; }

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            lock (_statuses)
                return Task.FromResult(_statuses.TryGetValue(permission, out var status) ? status : PermissionStatus.Unknown);
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            lock (_statuses)
            {
                foreach (var permission in permissions)
                    _statuses[permission] = UserAllows ? PermissionStatus.Granted : PermissionStatus.Denied;
                return Task.FromResult(permissions.ToDictionary(p => p, p => _statuses[p]));
            }
        }

        /// <summary>True once a request was denied, as Android asks for a rationale then.</summary>
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission)
        {
            lock (_statuses)
                return Task.FromResult(_statuses.TryGetValue(permission, out var status) && status == PermissionStatus.Denied);
        }

        public bool OpenAppSettings()
        {
            AppSettingsOpened = true;
            return true;
        }
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Unknown, Location }

    public enum PermissionStatus { Denied, Disabled, Granted, Restricted, Unknown }
}
