/*
 * Drives single pages, view models and device services through the running app and checks what the
 * phone shows or records afterwards. Each test calls App.Start first, and then reads the result in
 * one of three ways: from phone.Screen, from App.Toast, or from the shared DeviceState.Current.
 * Pages that the menu does not reach are pushed directly with Open. Any change to a live
 * Xamarin.Forms object is made while holding Forms.UiLock, so it never races the app's UI work.
 */
using System;
using System.Globalization;
using System.Linq;
using CaldaVex.Base;
using CaldaVex.Misc;
using CaldaVex.Views;
using DeviceStandIn;
using WelleZa;
using Xamarin.Forms;
using Xunit;

namespace CaldaVex.Tests
{
    public class PagesAndDeviceTests
    {
        /// <summary>Pushes a page onto the shell's stack, as a navigation in the running app.</summary>
        private static string Open(Phone phone, Page page)
        {
            // The push runs under the UI lock, and its returned task is not awaited here.
            lock (Xamarin.Forms.Forms.UiLock)
                Shell.Current.Navigation.PushAsync(page);
            // Settle is given a condition that is always true, so the screen is read as soon as
            // Settle returns.
            phone.Settle(() => true);
            return phone.Screen();
        }

        [Fact]
        public void An_unhandled_failure_shows_the_error_page_whose_details_toggle_and_exit_quits()
        {
            var phone = App.Start();

            // Feeding the exception straight to the app's unhandled-error path needs no page or
            // service to fail first.
            ExceptionCore.SubmitUnhandledException(new InvalidOperationException("boom"), true);
            phone.Settle(() => true);
            var screen = phone.Screen();
            Assert.Contains("An unintended error occurred.", screen);
            Assert.Contains("System.InvalidOperationException: boom", screen);

            // The same tap area is tapped twice. The first tap hides the exception text and the
            // second shows it again, so the details toggle back and forth.
            Assert.DoesNotContain("boom", phone.Tap("(tap area)"));
            Assert.Contains("boom", phone.Tap("(tap area)"));

            phone.Tap("Exit");
            Assert.True(phone.IsClosed);
        }

        [Fact]
        public void Social_and_hot_drops_pages_show_their_forum_and_drop_wall()
        {
            var phone = App.Start();

            // WaitFor polls for the forum address because the social page may show it after the
            // push has settled.
            Open(phone, new SocialPage());
            Assert.True(phone.WaitFor("showing: http://communityforum.example/"));
            Assert.Contains("showing: https://vendor-board.example/drop-wall/dispensary", Open(phone, new HotDropsPage()));
        }

        [Fact]
        public void The_map_view_centres_on_a_store_and_pins_it()
        {
            var phone = App.Start();
            // Index 2 takes the third store in the list. The pin assertion expects that store to
            // be Astoria.
            var store = new BelriTorData().GetLocationList()[2];
            var map = new PrimaryMapView();

            Open(phone, new ContentPage { Content = map });
            // Setting MapMovePosition after the page is on screen exercises the view's
            // property-change path rather than its initial layout.
            lock (Xamarin.Forms.Forms.UiLock)
                map.MapMovePosition = store;

            // Invariant formatting keeps a decimal point in the expected coordinates, whatever the
            // test machine's culture is.
            Assert.Contains(FormattableString.Invariant($"(map) centre {store.Latitude},{store.Longitude}; pins: Astoria at"), phone.Screen());
        }

        [Theory]
        [InlineData("hello", "hello", "#70b771")]
        [InlineData(null, "Error scanning QR code...", "#9f333c")]
        public void The_scan_view_model_scans_on_appearing_toasts_the_result_and_goes_back(string code, string toast, string colour)
        {
            var phone = App.Start();
            // The scan command and NextScan both hold the code. With a null code the command
            // becomes just "scan " and NextScan is null, which drives the error case.
            phone.Do("scan " + code);
            DeviceState.Current.NextScan = code;

            var screen = Open(phone, new ContentPageBase(new ScanQrCodeVM()));

            // The page starting with the store header shows the view model went back after
            // scanning.
            Assert.StartsWith("== McMinnville ==", screen);
            Assert.Equal(toast, App.Toast);
            // Colours are lower-cased because the assertion does not depend on the case of the hex
            // digits.
            Assert.Equal(colour, DeviceState.Current.CurrentToast.BackgroundColor.ToLowerInvariant());
        }

        [Fact]
        public void Toasts_show_one_at_a_time_in_the_colours_of_their_kind()
        {
            App.Start();
            var toast = Injection.Resolve<IToast>();

            toast.ShowToastError("e");
            toast.ShowToastMessage("m");
            toast.ShowToastSuccess("s");
            toast.ShowToastWarning("w");

            // TakeLast(4) ignores any toasts that start-up may already have shown, and keeps just
            // the four raised here, in order.
            var shown = DeviceState.Current.Toasts.TakeLast(4).Select(x => $"{x.Text} {x.BackgroundColor.ToLowerInvariant()} {x.TextColor.ToLowerInvariant()}");
            Assert.Equal(new[] { "e #9f333c #ffffff", "m #000000 #ffffff", "s #70b771 #ffffff", "w #faaa1d #ffffff" }, shown);
            // App.Toast holds the last toast shown, so it is "w" after the four calls.
            Assert.Equal("w", App.Toast);
        }

        [Fact]
        public void Device_info_gives_the_device_id_the_bluetooth_or_device_name_and_the_manifest_version()
        {
            App.Start();
            var info = Injection.Resolve<IDeviceInfo>();

            Assert.Equal(DeviceState.Current.Identity.DeviceId, info.GetUniqueIdentifier());
            Assert.Equal("Stand-in Phone", info.GetDeviceName());
            // Once a Bluetooth name is set, GetDeviceName returns it instead of the device name.
            DeviceState.Current.Identity.BluetoothName = "Jane's phone";
            Assert.Equal("Jane's phone", info.GetDeviceName());
            Assert.Equal(new Version(1, 0, 0), info.GetVersion());
            Assert.Equal(1, info.GetBuildNumber());
            // Raising SdkInt to 27 leaves the build number at 1, so GetBuildNumber does not follow
            // the SDK level.
            DeviceState.Current.SdkInt = 27;
            Assert.Equal(1, info.GetBuildNumber());
        }

        [Fact]
        public void The_CSV_converter_counts_the_entries_against_a_number_parameter()
        {
            // "a,b,c" has three entries. A parameter of 3 gives true and a parameter of 4 gives
            // false.
            Assert.Equal(true, new CSVMaxSizeConverter().Convert("a,b,c", typeof(int), 3, CultureInfo.InvariantCulture));
            Assert.Equal(false, new CSVMaxSizeConverter().Convert("a,b,c", typeof(int), 4, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void A_report_that_failed_to_load_is_fetched_again_when_its_address_is_set_again()
        {
            var phone = App.Start();
            // The report path does not exist on the service, so the load fails.
            var url = App.ServiceUrl + "caldavexapi/no-such-report";
            var webView = new WebView { Source = url };

            Open(phone, new ContentPage { Content = webView });
            Assert.Equal("Error loading PDF", App.Toast);
            // Clearing the current toast means the second assertion passes only if a new error
            // toast is raised.
            DeviceState.Current.CurrentToast = null;
            // Setting the same address again has to start a new fetch; the first failure must not
            // be cached.
            lock (Xamarin.Forms.Forms.UiLock)
                webView.Source = url;

            Assert.Equal("Error loading PDF", App.Toast);
        }
    }
}
