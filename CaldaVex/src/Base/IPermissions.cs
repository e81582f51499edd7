/*
 * Wraps Xamarin.Essentials permission checks and requests behind an injected contract.
 * ViewModelBase.PermissionIsGranted resolves it, checks the status first and requests only when
 * the permission is not granted.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace CaldaVex.Base
{
    public interface IPermissions : IInjectionWeb
    {
        Task<PermissionStatus> CheckStatusAsync<T>() where T : Permissions.BasePermission, new();
        Task<PermissionStatus> RequestAsync<T>() where T : Permissions.BasePermission, new();
    }
}
