/*
 * Fetches the raffle entries recorded for this device's identifier, gives each entry a Location
 * carrying the name of the location whose inventory number matches its LocationId, and publishes
 * the list for binding. OnAppearing and the Refresh command both run the same load, and a warning
 * toast follows when nothing was returned.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CaldaVex.Base;
using CaldaVex.CallaTix;
using CaldaVex.Extensions;
using CaldaVex.Models;
using static CaldaVex.Base.Injection;

namespace CaldaVex.Views
{
    public class RaffleEntryVM : ViewModelBase
    {
        public IAsyncCommand Refresh => SetCommandReentranceBlockAsync(() => Refresh, async () => { await LoadData(); });

        #region Bindable properties

        [BindablePropertyLink(nameof(IsRafflesEmpty))]
        public List<RaffleEntry> RaffleEntries { get => GetBindableProperty(() => RaffleEntries, new List<RaffleEntry>()); set => SetBindableProperty(() => RaffleEntries, value); }

        #endregion

        #region bindable methods for app

        /// <summary>
        /// A null list gives false here, since a null Count never equals zero.
        /// </summary>
        public bool IsRafflesEmpty => RaffleEntries?.Count == 0;

        #endregion

        #region Life cycle

        public override async Task OnAppearing()
        {
            await LoadData();
        }

        #endregion

        #region normal methods

        async Task LoadData()
        {
            var resultLoading = await ResultWithLoading(Task.Run(async () =>
            {
                var deviceId = Resolve<IDeviceInfo>().GetUniqueIdentifier();
                var result = await CaldaVexApi.DeviceRaffleEntries(deviceId);
                // Returning false leaves the previous RaffleEntries in place and triggers the
                // toast below.
                if (result.IsNullOrEmpty())
                {
                    return false;
                }
                Resolve<ILocationData>().GetLocationList().ForEach(location =>
                {
                    result.ForEach(entry =>
                    {
                        // An entry with no matching location keeps its Location untouched; if
                        // several locations share the number, the last one in the list wins.
                        if (entry.LocationId == location.InventoryLocationNum)
                        {
                            entry.Location = new Models.Location()
                            {
                                Name = location.Name
                            };

                        }
                    });
                });

                // Published once, after every location has been matched.
                RaffleEntries = result;


                return true;
            }));
            if (!resultLoading)
                Resolve<IToast>().ShowToastWarning("No raffles found", ToastLength.Short);
        }
        #endregion
    }
}
