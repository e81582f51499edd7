/*
 * Supplies the location list through injection, in the same LocationInfo list type that
 * IPushNotifications.RegisterForLocations takes.
 */
using System.Collections.Generic;
using CaldaVex.Base;
using CaldaVex.Models;

namespace CaldaVex
{
    public interface ILocationData : IInjection
    {
        List<LocationInfo> GetLocationList();
    }
}
