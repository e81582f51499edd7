/*
 * Extends IInjectionDevice with reads of the device's unique identifier, name, version and build
 * number.
 */
using System;

namespace CaldaVex.Base
{
    public interface IDeviceInfo : IInjectionDevice
    {
        string GetUniqueIdentifier();
        Version GetVersion();
        long GetBuildNumber();
        string GetDeviceName();
    }
}
