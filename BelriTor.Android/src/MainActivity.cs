using Android.App;
using Android.Content.PM;
using Android.OS;
using CaldaVex;
using CaldaVex.Base;
using CaldaVex.Droid;
using Nancy.TinyIoc;
using WelleZa;

namespace BelriTor.Android
{
    [Activity(Label = "BelriTor", Icon = "@mipmap/ic_launcher", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : MainActivityBase
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The services are registered before the base starts Forms and the app, which resolve
            // them.
            Injection.Init(new BelriTorRegistration(), false);
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// The BelriTor stores and this device's toast, facts and push services.
        /// </summary>
        private class BelriTorRegistration : Injection.InjectionRegistrationWebAbs
        {
            public override void Register(bool useDemoServices, TinyIoCContainer container)
            {
                container.Register<ILocationData, BelriTorData>();
                container.Register<IDeviceInfo, DeviceInfo>();
                container.Register<IToast, AndroidToast>();
                container.Register<IPushNotifications, CaldaVex.Android.AzureListener>();
            }
        }
    }
}
