// Stand-in for ZXing.Net.Mobile (ZXing.Mobile.MobileBarcodeScanner): the camera sees the device
// state's NextScan. The text is drawn as a real QR code image with ZXing.Net and read back with
// ZXing.Net's reader, so Scan returns a genuine ZXing.Result. No code in view (NextScan null) is a
// cancelled scan, and so is a denied camera permission: both give null.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DeviceStandIn;
using ZXing.QrCode;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        /// <summary>The Android application given to Initialize; scanning needs it, as on a phone.</summary>
        public static object Application { get; private set; }

        public static void Initialize(object application)
            => Application = application ?? throw new ArgumentNullException(nameof(application));

        public Task<Result> Scan() => Task.Run(() =>
        {
            if (Application == null)
                throw new InvalidOperationException("MobileBarcodeScanner.Initialize(Application) must be called before scanning.");
            var state = DeviceState.Current;
            if (!state.IsPermissionGranted("Camera")) return null;
            string seen;
            lock (state) { seen = state.NextScan; state.NextScan = null; }
            return string.IsNullOrEmpty(seen) ? null : Photograph(seen);
        });

        static Result Photograph(string text)
        {
            var image = new BarcodeWriterPixelData
            {
                Format = BarcodeFormat.QR_CODE,
                Options = new QrCodeEncodingOptions { Width = 400, Height = 400, Margin = 2, CharacterSet = "UTF-8" }
            }.Write(text);
            var reader = new BarcodeReaderGeneric();
            reader.Options.PossibleFormats = new List<BarcodeFormat> { BarcodeFormat.QR_CODE };
            reader.Options.TryHarder = true;
            return reader.Decode(image.Pixels, image.Width, image.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
        }
    }
}
