/*
 * View model for a vendor screen that pairs a chosen location with a chosen vendor name and loads
 * that vendor's data from the API. The vendor names kept on the device are stored in
 * PersistentProperties.ListVendorNames. Full vendor records are cached in
 * PersistentProperties.ListVendors. The commands that add or delete a name rewrite the stored list
 * and then copy it back into the bound property. The report URL and the external-report command
 * look vendors up only in that cache, while par levels, products and payment logs fetch the vendor
 * list fresh and match names case-insensitively. OnAppearing fills the cache in the background for
 * names it lacks, then builds the report URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using CaldaVex.Base;
using CaldaVex.CallaTix;
using CaldaVex.Extensions;
using CaldaVex.Managers;
using CaldaVex.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;

namespace CaldaVex.Views
{
    public class VendorPageVM : ViewModelBase
    {
        /// <summary>
        /// Its GUID identifies the location in the API calls below; the constructor sets it to the
        /// first location returned by ILocationData.
        /// </summary>
        public LocationInfo SelectedLocation
        {
            get => GetBindableProperty(() => SelectedLocation);
            set => SetBindableProperty(() => SelectedLocation, value);
        }

        /// <summary>
        /// Holds a vendor name, not a record; the commands resolve it to a Vendor by comparing it
        /// with vendor names before they call the API.
        /// </summary>
        public string SelectedVendor
        {
            get => GetBindableProperty(() => SelectedVendor);
            set => SetBindableProperty(() => SelectedVendor, value);
        }

        public List<LocationInfo> ListLocationInfo
        {
            get => GetBindableProperty(() => ListLocationInfo);
            set => SetBindableProperty(() => ListLocationInfo, value);
        }

        public List<string> ListVendorNames
        {
            get => GetBindableProperty(() => ListVendorNames);
            set => SetBindableProperty(() => ListVendorNames, value);
        }

        public List<ParLevelDefinition> ListParLevelDefinitions
        {
            get => GetBindableProperty(() => ListParLevelDefinitions);
            set => SetBindableProperty(() => ListParLevelDefinitions, value);
        }

        public List<PaymentLog> ListPaymentLogs
        {
            get => GetBindableProperty(() => ListPaymentLogs);
            set => SetBindableProperty(() => ListPaymentLogs, value);
        }

        /// <summary>
        /// Quantity-on-hand report address set by TryRetrieveReport; it keeps its old value when
        /// the location, the name or the cached record is missing.
        /// </summary>
        public string ReportUrl
        {
            get => GetBindableProperty(() => ReportUrl);
            set => SetBindableProperty(() => ReportUrl, value);
        }

        public IAsyncCommand RefreshQOHCommand
        {
            get => SetCommandReentranceBlockAsync(() => RefreshQOHCommand, async () =>
            {
                // TryRetrieveReport is synchronous and only assigns ReportUrl, so this lambda
                // awaits nothing.
                TryRetrieveReport();
            });
        }

        public IAsyncCommand RefreshParLevelsCommand
        {
            get => SetCommandReentranceBlockAsync(() => RefreshParLevelsCommand, async () =>
            {
                await RefreshParLevels();
            });
        }

        public IAsyncCommand OpenReportExternal
        {
            get => SetCommandReentranceBlockAsync(() => OpenReportExternal, async () =>
            {
                // Same guards as TryRetrieveReport: a name without a cached vendor record opens
                // nothing.
                if (SelectedLocation == null || string.IsNullOrWhiteSpace(SelectedVendor))
                {
                    return;
                }

                var vendor = PersistentProperties.ListVendors.FirstOrDefault(x => x.Name == SelectedVendor);

                if (vendor == null)
                {
                    return;
                }

                // Hands the same path that TryRetrieveReport builds to the platform browser
                // through Xamarin.Essentials.
                await Browser.OpenAsync(CaldaVexApi.GetQOHPath(SelectedLocation.GUID, vendor.VendorId));
            });
        }

        public IAsyncCommand<Vendor> RefreshPaymentLogsCommand
        {
            // The Vendor argument is not used; the refresh reads SelectedVendor and
            // SelectedLocation instead.
            get => SetCommandReentranceBlockAsync(() => RefreshPaymentLogsCommand, async vendor =>
            {
                await RefreshPaymentLogs();
            });
        }

        public IAsyncCommand ScanQrCode
        {
            get => SetCommandReentranceBlockAsync(() => ScanQrCode, async () =>
            {
                var scanner = new MobileBarcodeScanner();
                var result = await scanner.Scan();

                // A null scan result ends with an error toast and leaves the stored names
                // untouched.
                if (result == null)
                {
                    Injection.Resolve<IToast>().ShowToastError("Error scanning QR code...", ToastLength.Short);
                    return;
                }

                // Copies the stored list, or starts from an empty one, and appends the scanned
                // text in upper case. Duplicates are not filtered, so scanning "abc" twice stores
                // "ABC" twice.
                var newVendorList = new List<string>(PersistentProperties.ListVendorNames ?? new List<string>()) { result.Text.ToUpper() };
                PersistentProperties.ListVendorNames = newVendorList;
                // The bound list is read back from the store, and the name just added is selected
                // as the last entry.
                ListVendorNames = PersistentProperties.ListVendorNames;
                SelectedVendor = newVendorList.Last();
            });
        }

        public IAsyncCommand ViewNotifications
        {
            get => SetCommandReentranceBlockAsync(() => ViewNotifications, async () =>
            {
                // Assigned on the background task; it stays null when the vendor or the location
                // is missing, which falls through to the error toast below.
                List<VendorMessage> messages = null;
                await RunWithLoading(Task.Run(async () =>
                {
                    var vendor = PersistentProperties.ListVendors.FirstOrDefault(x => x.Name == SelectedVendor);

                    if (vendor == null || SelectedLocation == null)
                    {
                        return;
                    }

                    messages = await CaldaVexApi.GetVendorMessages(SelectedLocation.GUID, vendor.VendorId);
                }));

                // Only the Message text of each entry reaches the popup; the else branch also
                // covers the null left when no cached vendor matched.
                if (!messages.IsNullOrEmpty())
                {
                    await ViewManager.Inst.ShowMsgListPopup(messages.Select(x => x.Message).ToList());
                }
                else
                {
                    Injection.Resolve<IToast>().ShowToastError("Error loading vendor messages...", ToastLength.Short);
                }
            });
        }

        public IAsyncCommand DeleteVendorFromDevice
        {
            get => SetCommandReentranceBlockAsync(() => DeleteVendorFromDevice, async () =>
            {
                // The list edit is passed to ConfirmAction as its callback instead of running
                // directly.
                await ViewManager.Inst.ConfirmAction("Are you sure you want to delete this vendor?", () =>
                {
                    var newVendorList = new List<string>(PersistentProperties.ListVendorNames ?? new List<string>());
                    // List.Remove drops only the first equal entry, and the comparison is exact
                    // and case-sensitive, so one of two duplicate names survives.
                    newVendorList.Remove(SelectedVendor);
                    PersistentProperties.ListVendorNames = newVendorList;
                    ListVendorNames = PersistentProperties.ListVendorNames;
                    // Selection moves to the first remaining name, or to null once the list is
                    // empty.
                    SelectedVendor = newVendorList.FirstOrDefault();
                });
            });
        }

        public IAsyncCommand<ParLevelDefinition> ViewProducts
        {
            get => SetCommandReentranceBlockAsync(() => ViewProducts, async def =>
            {
                // Both values are set inside the background task and checked after it, so a
                // missing vendor and a missing product list raise different toasts.
                List<GBProduct> result = null;
                Vendor vendor = null;
                await RunWithLoading(Task.Run(async () =>
                {
                    var vendors = await CaldaVexApi.GetVendors("PARENT_COMPANY_ID");
                    // Names are compared trimmed and lower-cased, so " abc " equals "ABC"; a null
                    // SelectedVendor turns the right side into null, which matches no vendor.
                    vendor = vendors?.FirstOrDefault(x => x.Name.Trim().ToLower() == SelectedVendor?.Trim().ToLower());

                    if (vendor != null)
                    {
                        result = await CaldaVexApi.ProductsForParLevel(SelectedLocation.GUID, vendor.VendorId, def.ParLevelDefinitionId);
                    }
                }));

                if (vendor == null)
                {
                    Injection.Resolve<IToast>().ShowToastError("Error loading vendor...", ToastLength.Short);
                    return;
                }

                if (result == null)
                {
                    Injection.Resolve<IToast>().ShowToastError("Error loading products...", ToastLength.Short);
                    return;
                }

                // The checks run in order: no vendor, no product list, then an empty list, and
                // each ends with its own toast.
                if (result.Count() == 0)
                {
                    Injection.Resolve<IToast>().ShowToastError("No products found...", ToastLength.Short);
                    return;
                }

                // Each row shows quantity, name and description; a quantity at or below the
                // definition's MinAmount is painted red, for example 3 or 5 against a MinAmount of
                // 5.
                await ViewManager.Inst.ShowMsgListPopup(result.Select(x => new RowColorLogic() 
                { 
                    Value = $"({x.quantity}) {x.name} {x.description}",
                    BackgroundColor = x.quantity <= def.MinAmount ? Color.Red : Color.Transparent
                }).ToList());
            });
        }

        public bool IsValidLocation
        {
            get => GetBindableProperty(() => IsValidLocation, false);
            set => SetBindableProperty(() => IsValidLocation, value);
        }

        public VendorPageVM()
        {
            Title = "Vendor";

            // SelectedLocation uses FirstOrDefault, so an empty location list gives null, and
            // ListVendorNames may be null when no names are stored, hence the null-conditional.
            ListLocationInfo = Injection.Resolve<ILocationData>().GetLocationList();
            ListVendorNames = PersistentProperties.ListVendorNames;
            SelectedLocation = ListLocationInfo.FirstOrDefault();
            SelectedVendor = ListVendorNames?.FirstOrDefault();
        }

        public override async Task OnAppearing()
        {
            var cachedVendors = PersistentProperties.ListVendors;
            // Names with no cached record by exact name; the query is lazy and is evaluated again
            // when the background loop enumerates it.
            var missingVendors = (ListVendorNames ?? new List<string>()).Where(x => !cachedVendors.Any(y => y.Name == x));
            if (!missingVendors.IsNullOrEmpty())
            {
                // Not awaited, so the report below is built from the cache as it stands; resolved
                // records are appended, and the whole cache is then sorted by name and written
                // back to PersistentProperties.ListVendors.
                TaskEx.FireAndForget(async () =>
                {
                    foreach (var vendorName in missingVendors)
                    {
                        var vendor = await CaldaVexApi.GetVendorByName(SelectedLocation.GUID, ParentCompany.BelriTor, vendorName);
                        // A name that the API cannot resolve stays uncached and is looked up again
                        // on the next appearance.
                        if (vendor != null)
                        {
                            cachedVendors.Add(vendor);
                        }
                    }

                    PersistentProperties.ListVendors = cachedVendors.OrderBy(x => x.Name).ToList();
                });
            }

            // TryRetrieveReport runs on a thread-pool thread, and OnAppearing completes once it
            // has returned.
            await Task.Run(() => TryRetrieveReport());
        }

        public async Task RefreshParLevels()
        {
            // Without a name and a location there is nothing to query, so no loading indicator or
            // toast is shown.
            if (SelectedVendor.IsNullOrEmpty() || SelectedLocation == null)
            {
                return;
            }

            Vendor vendor = null;
            await RunWithLoading(Task.Run(async () =>
            {
                var vendors = await CaldaVexApi.GetVendors("PARENT_COMPANY_ID");
                // Uses the same trimmed, case-insensitive match as ViewProducts, and
                // ListParLevelDefinitions is assigned from the background task.
                vendor = vendors?.FirstOrDefault(x => x.Name.Trim().ToLower() == SelectedVendor.Trim().ToLower());
                if (vendor != null)
                {
                    ListParLevelDefinitions = await CaldaVexApi.GetParLevelDefs(vendor.VendorId, SelectedLocation.GUID);
                }
            }));

            // Only a missing vendor raises a toast; whatever GetParLevelDefs returns, null
            // included, is assigned as it is.
            if (vendor == null)
            {
                Injection.Resolve<IToast>().ShowToastError("Error loading vendor...", ToastLength.Short);
                return;
            }
        }

        public async Task RefreshPaymentLogs()
        {
            if (SelectedVendor.IsNullOrEmpty() || SelectedLocation == null)
            {
                return;
            }

            await RunWithLoading(Task.Run(async () =>
            {
                // ContinueWith with an async lambda yields a Task<Task>; Unwrap lets the outer
                // await wait for the inner work, including the payment-log fetch.
                await CaldaVexApi.GetVendors("PARENT_COMPANY_ID").ContinueWith(async vendorsTask =>
                {
                    // The continuation runs whether or not the fetch succeeded; reading Result
                    // after a failed fetch rethrows that failure, and Unwrap hands it on.
                    if (vendorsTask.IsCompleted && vendorsTask.Result != null)
                    {
                        var vendors = vendorsTask.Result;
                        // Compares lower-cased names without trimming; exactly one match loads the
                        // logs, more than one shows "Error loading vendor...", and none shows
                        // "Vendor not found...".
                        var matchingVendors = vendors.FindAll(x => x.Name.ToLower() == SelectedVendor.ToLower());
                        if (matchingVendors.Count == 1)
                        {
                            ListPaymentLogs = await CaldaVexApi.GetPaymentLogsForVendor(SelectedLocation.GUID, matchingVendors[0].VendorId);
                        }
                        else if (matchingVendors.Count > 1)
                        {
                            Injection.Resolve<IToast>().ShowToastError("Error loading vendor...", ToastLength.Long);
                        }
                        else
                        {
                            Injection.Resolve<IToast>().ShowToastError("Vendor not found...", ToastLength.Long);
                        }
                    }
                }).Unwrap();
            }));
        }

        /// <summary>
        /// A synchronous lookup against the cached vendor list only, matched by exact name;
        /// OnAppearing and RefreshQOHCommand both call it.
        /// </summary>
        public void TryRetrieveReport()
        {
            if (SelectedLocation == null || string.IsNullOrWhiteSpace(SelectedVendor))
            {
                return;
            }

            var vendor = PersistentProperties.ListVendors.FirstOrDefault(x => x.Name == SelectedVendor);

            if (vendor == null)
            {
                return;
            }

            ReportUrl = CaldaVexApi.GetQOHPath(SelectedLocation.GUID, vendor.VendorId);
        }
    }
}
