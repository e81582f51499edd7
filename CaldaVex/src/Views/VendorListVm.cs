/*
 * Backs a vendor screen: on appearing it loads the location list, selects the first location and
 * fetches vendors into the bindable Vendors list, which Refresh reloads. Choosing a vendor fetches
 * its products for the selected location and shows them in a popup, or shows a toast when there
 * are none. Remote calls run on a background task passed to RunWithLoading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CaldaVex.Base;
using CaldaVex.CallaTix;
using CaldaVex.Managers;
using CaldaVex.Models;

namespace CaldaVex.Views
{
    public class VendorListVm : ViewModelBase
    {
        public List<LocationInfo> ListLocationInfo { get => GetBindableProperty(() => ListLocationInfo); set => SetBindableProperty(() => ListLocationInfo, value); }
        public LocationInfo SelectedLocation { get => GetBindableProperty(() => SelectedLocation); set => SetBindableProperty(() => SelectedLocation, value); }

        public IAsyncCommand Refresh => SetCommandReentranceBlockAsync(() => Refresh, async () =>
        {
            await LoadData();
        });

        public IAsyncCommand<Vendor> LoadVendorProducts => SetCommandReentranceBlockAsync<Vendor>(() => LoadVendorProducts, async (vendor) =>
        {
            List<GBProduct> list = null;

            // The background task fills the captured list, and list is read only after that task
            // has been awaited, so the assignment has already finished.
            await RunWithLoading(Task.Run(async () =>
            {
                list = await CaldaVexApi.GetProductsForVendor(SelectedLocation.GUID, vendor.VendorId);
            }));

            // A null result is reported as a load error and an empty one as no products, so only a
            // non-empty list reaches the popup.
            if (list == null)
            {
                Injection.Resolve<IToast>().ShowToastError("Error loading products...", ToastLength.Short);
                return;
            }
            else if (list.Count() == 0)
            {
                Injection.Resolve<IToast>().ShowToastError("No products found...", ToastLength.Short);
                return;
            }

            // Each product becomes one line: quantity 3, name Bolt and description M4 give "(3)
            // Bolt M4".
            await ViewManager.Inst.ShowMsgListPopup(list.Select(x => $"({x.quantity}) {x.name} {x.description}").ToList());
        });

        public List<Vendor> Vendors
        {
            get { return GetBindableProperty(() => Vendors, new List<Vendor>()); }
            set { SetBindableProperty(() => Vendors, value); }
        }

        public override async Task OnAppearing()
        {
            ListLocationInfo = Injection.Resolve<ILocationData>().GetLocationList();
            SelectedLocation = ListLocationInfo.FirstOrDefault();
            await LoadData();
        }

        async Task LoadData()
        {
            await RunWithLoading(Task.Run(async () =>
            {
                await CaldaVexApi.GetVendors(WelleZa.BelriTorData.LOCATION_GUID).ContinueWith(vendorsTask =>
                {
                    // Vendors is replaced only when the call returned a non-null list; otherwise
                    // the previously bound list stays.
                    if (vendorsTask.IsCompleted && vendorsTask.Result != null)
                    {
                        Vendors = vendorsTask.Result;
                    }
                });
            }));
        }
    }
}
