/*
 * Opens the camera scanner as soon as the page appears, shows the scanned text or an error toast,
 * then navigates back one level.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using CaldaVex.Base;
using Rg.Plugins.Popup.Services;
using ZXing;
using ZXing.Mobile;
using System.Net.Http;
using System;

namespace CaldaVex
{
    public class ScanQrCodeVM : ViewModelBase
    {
        public override async Task OnAppearing()
        {
            var scanner = new MobileBarcodeScanner();
            
            // The page waits here until the scanner returns; a null result takes the error branch.
            var barcode = await scanner.Scan();

            if (barcode == null)
                Injection.Resolve<IToast>().ShowToastError("Error scanning QR code...", ToastLength.Short);
            else
                Injection.Resolve<IToast>().ShowToastSuccess(barcode.Text, ToastLength.Short);

            await base.OnAppearing();
            // The path ".." pops back to the previous page, so the scan page closes after each
            // scan, whether it succeeded or not.
            await Shell.Current.GoToAsync("..");
        }
    }
}
