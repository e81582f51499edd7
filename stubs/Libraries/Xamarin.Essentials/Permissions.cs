// Stand-in for Xamarin.Essentials permissions (Permissions, PermissionStatus, PermissionException,
// Platform.Init / OnRequestPermissionsResult): every answer is the device state's answer for the
// permission's class name ("Camera", "LocationWhenInUse"), granted unless set otherwise.
using System;
using System.Threading.Tasks;
using DeviceStandIn;

namespace Xamarin.Essentials
{
    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message) { }
    }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
            => new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
            => new TPermission().RequestAsync();

        public abstract class BasePermission
        {
            /// <summary>The name the device state knows this permission by.</summary>
            protected virtual string Name => GetType().Name;

            PermissionStatus Answer() => DeviceState.Current.IsPermissionGranted(Name) ? PermissionStatus.Granted : PermissionStatus.Denied;

            public virtual Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(Answer());

            // The device's user answers the system prompt with the device state's answer.
            public virtual Task<PermissionStatus> RequestAsync() => Task.FromResult(Answer());

            internal void EnsureGranted()
            {
                if (Answer() != PermissionStatus.Granted)
                    throw new PermissionException($"{Name} permission was not granted: {Answer()}");
            }
        }

        public class Camera : BasePermission { }
        public class LocationWhenInUse : BasePermission { }
    }

    public static class Platform
    {
        /// <summary>The activity handed to Init (an Android.App.Activity).</summary>
        public static object CurrentActivity { get; private set; }

        public static void Init(object activity, object bundle)
            => CurrentActivity = activity ?? throw new ArgumentNullException(nameof(activity));

        /// <summary>
        /// Takes the answers of a system permission dialog (Android's Permission enum: 0 granted,
        /// -1 denied) and keeps them as the device's answers, under the Essentials name where one
        /// exists (CAMERA → Camera, ACCESS_FINE/COARSE_LOCATION → LocationWhenInUse).
        /// </summary>
        public static void OnRequestPermissionsResult<TGrant>(int requestCode, string[] permissions, TGrant[] grantResults)
        {
            if (permissions == null || grantResults == null) return;
            for (int i = 0; i < permissions.Length && i < grantResults.Length; i++)
            {
                var name = permissions[i] switch
                {
                    "android.permission.CAMERA" => "Camera",
                    "android.permission.ACCESS_FINE_LOCATION" or "android.permission.ACCESS_COARSE_LOCATION" => "LocationWhenInUse",
                    var other => other
                };
                DeviceState.Current.Permissions[name] = Convert.ToInt64(grantResults[i]) == 0;
            }
        }
    }
}
