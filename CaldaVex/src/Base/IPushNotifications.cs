/*
 * Contract for registering the device for push, unregistering it, and registering it for a list of
 * locations.
 */
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace CaldaVex.Base
{
    public interface IPushNotifications : IInjectionDevice
    {
        Task RegisterForLocations(List<Models.LocationInfo> locations);

		Task RegisterDeviceForPush();

		Task UnregisterDeviceForPush();
	}
}
