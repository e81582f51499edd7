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
        public LocationInfo SelectedLocation
        {
            get => GetBindableProperty(() => SelectedLocation);
            set => SetBindableProperty(() => SelectedLocation, value);
        }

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

        public string ReportUrl
        {
            get => GetBindableProperty(() => ReportUrl);
            set => SetBindableProperty(() => ReportUrl, value);
        }

        public IAsyncCommand RefreshQOHCommand
        {
            get => SetCommandReentranceBlockAsync(() => RefreshQOHCommand, async () =>
            {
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
                if (SelectedLocation == null || string.IsNullOrWhiteSpace(SelectedVendor))
                {
                    return;
                }

                var vendor = PersistentProperties.ListVendors.FirstOrDefault(x => x.Name == SelectedVendor);

                if (vendor == null)
                {
                    return;
                }

                await Browser.OpenAsync(CaldaVexApi.GetQOHPath(SelectedLocation.GUID, vendor.VendorId));
            });
        }

        public IAsyncCommand<Vendor> RefreshPaymentLogsCommand
        {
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

                if (result == null)
                {
                    Injection.Resolve<IToast>().ShowToastError("Error scanning QR code...", ToastLength.Short);
                    return;
                }

                var newVendorList = new List<string>(PersistentProperties.ListVendorNames ?? new List<string>()) { result.Text.ToUpper() };
                PersistentProperties.ListVendorNames = newVendorList;
                ListVendorNames = PersistentProperties.ListVendorNames;
                SelectedVendor = newVendorList.Last();
            });
        }

        public IAsyncCommand ViewNotifications
        {
            get => SetCommandReentranceBlockAsync(() => ViewNotifications, async () =>
            {
                List<VendorMessage> messages = null;
                await RunWithLoading(Task.Run(async () =>
                {
                    var vendor = PersistentProperties.ListVendors.FirstOrDefault(x => x.Name == SelectedVendor);

                    if (vendor == null)
                    {
                        return;
                    }

                    messages = await CaldaVexApi.GetVendorMessages(SelectedLocation.GUID, vendor.VendorId);
                }));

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
                await ViewManager.Inst.ConfirmAction("Are you sure you want to delete this vendor?", () =>
                {
                    var newVendorList = new List<string>(PersistentProperties.ListVendorNames ?? new List<string>());
                    newVendorList.Remove(SelectedVendor);
                    PersistentProperties.ListVendorNames = newVendorList;
                    ListVendorNames = PersistentProperties.ListVendorNames;
                    SelectedVendor = newVendorList.FirstOrDefault();
                });
            });
        }

        public IAsyncCommand<ParLevelDefinition> ViewProducts
        {
            get => SetCommandReentranceBlockAsync(() => ViewProducts, async def =>
            {
                List<GBProduct> result = null;
                Vendor vendor = null;
                await RunWithLoading(Task.Run(async () =>
                {
                    var vendors = await CaldaVexApi.GetVendors("PARENT_COMPANY_ID");
                    vendor = vendors.FirstOrDefault(x => x.Name.Trim().ToLower() == SelectedVendor.Trim().ToLower());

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

                if (result.Count() == 0)
                {
                    Injection.Resolve<IToast>().ShowToastError("No products found...", ToastLength.Short);
                    return;
                }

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

            ListLocationInfo = Injection.Resolve<ILocationData>().GetLocationList();
            ListVendorNames = PersistentProperties.ListVendorNames;
            SelectedLocation = ListLocationInfo.FirstOrDefault();
            SelectedVendor = ListVendorNames?.FirstOrDefault();
        }

        public override async Task OnAppearing()
        {
            var ListVendors = PersistentProperties.ListVendors;
            var missingVendors = (ListVendorNames ?? new List<string>()).Where(x => !ListVendors.Any(y => y.Name == x));
            if (!missingVendors.IsNullOrEmpty())
            {
                TaskEx.FireAndForget(async () =>
                {
                    foreach (var vendorName in missingVendors)
                    {
                        var vendor = await CaldaVexApi.GetVendorByName(SelectedLocation.GUID, ParentCompany.BelriTor, vendorName);
                        if (vendor != null)
                        {
                            ListVendors.Add(vendor);
                        }
                    }

                    PersistentProperties.ListVendors = ListVendors.OrderBy(x => x.Name).ToList();
                });
            }

            await Task.Run(() => TryRetrieveReport());
        }

        public async Task RefreshParLevels()
        {
            if (SelectedVendor.IsNullOrEmpty() || SelectedLocation == null)
            {
                return;
            }

            Vendor vendor = null;
            await RunWithLoading(Task.Run(async () =>
            {
                var ListVendors = await CaldaVexApi.GetVendors("PARENT_COMPANY_ID");
                vendor = ListVendors.FirstOrDefault(x => x.Name.Trim().ToLower() == SelectedVendor.Trim().ToLower());
                if (vendor != null)
                {
                    var defs = await CaldaVexApi.GetParLevelDefs(vendor.VendorId, SelectedLocation.GUID);
                    ListParLevelDefinitions = defs;
                }
            }));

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
                await CaldaVexApi.GetVendors("PARENT_COMPANY_ID").ContinueWith(async vendorsTask =>
                {
                    if (vendorsTask.IsCompleted && vendorsTask.Result != null)
                    {
                        var vendors = vendorsTask.Result;
                        var vendor = vendors.FindAll(x => x.Name.ToLower() == SelectedVendor.ToLower());
                        if (vendor.Count == 1)
                        {
                            ListPaymentLogs = await CaldaVexApi.GetPaymentLogsForVendor(SelectedLocation.GUID, vendor[0].VendorId);
                        }
                        else if (vendor.Count > 1)
                        {
                            Injection.Resolve<IToast>().ShowToastError("Error loading vendor...", ToastLength.Long);
                        }
                        else
                        {
                            Injection.Resolve<IToast>().ShowToastError("Vendor not found...", ToastLength.Long);
                        }
                    }
                });
            }));
        }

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
