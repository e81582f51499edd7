/*
 * Wraps the Xamarin.Essentials permission calls and the Geolocator plugin's availability check
 * behind IPermissions. Inst is a shared instance created when the type loads, though the public
 * constructor still lets others be made. The generic methods pass straight through to
 * Permissions.CheckStatusAsync and RequestAsync.
 */
using Plugin.Geolocator;
using CaldaVex.Base;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CaldaVex.Permisions
{
    public class PermissionCore : IPermissions
    {
        public static PermissionCore Inst = new PermissionCore();
        public  Task<PermissionStatus> CheckStatusAsync<T>() where T : Xamarin.Essentials.Permissions.BasePermission, new()
        {
            return Xamarin.Essentials.Permissions.CheckStatusAsync<T>();
          
        }

        public  Task<PermissionStatus> RequestAsync<T>() where T : Xamarin.Essentials.Permissions.BasePermission, new()
        {
            return Xamarin.Essentials.Permissions.RequestAsync<T>();
        }

        /// <summary>
        /// Checks first and asks only when the status is not Granted, so a permission that is
        /// already granted shows no prompt. The request goes through the passed instance, for
        /// example new Permissions.LocationWhenInUse().
        /// </summary>
        public async Task<PermissionStatus> CheckAndRequestPermissionAsync<T>(T permission) where T : Xamarin.Essentials.Permissions.BasePermission, new()
        {
            PermissionStatus status = await CheckStatusAsync<T>();

            if(status != PermissionStatus.Granted)
            {
                status = await permission.RequestAsync();
            }
            return status;

        }
        public bool IsLocationAvailable(){
            
            // IsSupported is checked first, so Current is only read where the plugin reports an
            // implementation.
            if (!CrossGeolocator.IsSupported)
                return false;

            return CrossGeolocator.Current.IsGeolocationAvailable;
        }
    }
}
