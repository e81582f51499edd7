/*
 * Checks what the app shows at start-up for different GPS positions, and how the CaldaVexApi
 * client answers against the service. The start tests read the first screen and the menu after
 * App.Start with a chosen position, or with GPS off. The service tests call CaldaVexApi directly
 * with a known store id. They check counts, empty results for unknown ids, and that a stopped
 * service yields null instead of an exception.
 */
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CaldaVex.CallaTix;
using CaldaVex.Models;
using Xunit;

namespace CaldaVex.Tests
{
    public class StartAndServiceTests
    {
        [Fact]
        public void App_in_Oregon_opens_the_first_store_with_the_full_menu()
        {
            var phone = App.Start();

            // With the default position the app opens the first store's page.
            Assert.StartsWith("== McMinnville ==", phone.Screen());
            var menu = phone.Do("menu");
            foreach (var item in new[] { "Lincoln City", "Astoria", "PDX Greely", "Veneta", "PDX Multnomah", "Wallet", "Vendors & Products", "Raffle Entries", "Scan Code (10k Raffle)", "Settings" })
                Assert.Contains(item, menu);
            // "Vendors & Products" also contains "Vendor", so the check looks for a whole line
            // that ends in "Vendor". The newline appended to menu lets a match on the last line
            // count too.
            Assert.DoesNotContain("Vendor\n", menu + "\n");
        }

        [Fact]
        public void Raffle_terms_button_in_the_menu_footer_opens_the_terms_address()
        {
            var phone = App.Start();

            var menu = phone.Do("menu");
            // The menu text begins with its header and the banner image, above the items.
            Assert.StartsWith("== menu ==\n(image) location_banner.png", menu);
            phone.Do("go " + App.N(menu, "Raffle terms and conditions"));
            // App.Opened records the addresses the app handed to the system, here the raffle terms
            // page.
            Assert.Contains("https://www.raffle-terms.example/10k-giveaway", App.Opened);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void App_outside_Oregon_or_without_GPS_shows_the_invalid_location_page(bool gpsOff)
        {
            var phone = App.Start(gps: App.Seattle, gpsOff: gpsOff);

            Assert.Contains("This app can only be used in the state of Oregon!", phone.Screen());
            // Everything after the menu header is skipped, and nothing is left: the menu has no
            // items at all.
            Assert.Empty(phone.Do("menu").Split('\n').Skip(1));
        }

        [Fact]
        public void App_at_a_place_without_an_address_shows_the_invalid_location_page()
        {
            // A position the test treats as having no address gets the same refusal as a position
            // outside Oregon.
            var phone = App.Start(gps: (45.0, -130.0));

            Assert.Contains("This app can only be used in the state of Oregon!", phone.Screen());
        }

        [Fact]
        public async Task Service_calls_return_the_data_filtered_by_store_vendor_and_par_level()
        {
            App.Start();
            const string store = "1CC87F18-3186-4045-A62E-6FC3B276165B";

            var stores = await CaldaVexApi.LocationInfo(ParentCompany.BelriTor);
            Assert.Equal(6, stores.Count);
            // The other parent company has no stores, so the list is empty rather than null.
            Assert.Empty(await CaldaVexApi.LocationInfo(ParentCompany.TelviBex));

            var vendor = await CaldaVexApi.GetVendorByName(store, ParentCompany.BelriTor, "GREEN RIDGE FARMS");
            var products = await CaldaVexApi.GetProductsForVendor(store, vendor.VendorId);
            Assert.Contains(products, p => p.name.StartsWith("Sour Diesel"));
            // An unknown vendor id returns an empty product list.
            Assert.Empty(await CaldaVexApi.GetProductsForVendor(store, 999));
            // A different store id with the same vendor also returns no products, so products are
            // filtered by store as well as by vendor.
            Assert.Empty(await CaldaVexApi.GetProductsForVendor("F10EFC0E-3E18-4E06-A222-F1589B5487D7", vendor.VendorId));

            var parLevels = await CaldaVexApi.GetParLevelDefs(vendor.VendorId, store);
            var flower = parLevels.First(x => x.Description.StartsWith("Flower"));
            var flowerProducts = await CaldaVexApi.ProductsForParLevel(store, vendor.VendorId, flower.ParLevelDefinitionId);
            // Flower products must be a proper, non-empty subset of the vendor's products, which
            // shows the par-level filter is applied.
            Assert.True(flowerProducts.Count > 0 && flowerProducts.Count < products.Count);

            Assert.NotEmpty(await CaldaVexApi.GetPaymentLogsForVendor(store, vendor.VendorId));
            Assert.NotEmpty(await CaldaVexApi.GetVendorMessages(store, vendor.VendorId));
            // Vendor 3 has no messages, so an empty list comes back.
            Assert.Empty(await CaldaVexApi.GetVendorMessages(store, 3));
        }

        [Fact]
        public async Task Service_refuses_a_second_raffle_entry_on_one_day_and_the_report_is_a_pdf()
        {
            App.Start();
            const string store = "1CC87F18-3186-4045-A62E-6FC3B276165B";
            // A fresh device id per run ensures the first post is that device's first entry for
            // the day.
            var entry = new RaffleEntry { DeviceId = System.Guid.NewGuid().ToString("N"), RaffleId = 1, ContactName = "A" };

            Assert.NotNull(await CaldaVexApi.PostRaffleEntry(store, entry));
            // Posting the same entry again on the same day is refused and returns null.
            Assert.Null(await CaldaVexApi.PostRaffleEntry(store, entry));
            Assert.Single(await CaldaVexApi.DeviceRaffleEntries(entry.DeviceId));

            var report = await new HttpClient().GetByteArrayAsync(CaldaVexApi.GetQOHPath(store, 1));
            // A PDF file starts with the bytes "%PDF", so the first four bytes show the report is
            // a PDF.
            Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(report, 0, 4));
        }

        [Fact]
        public async Task Service_calls_give_null_when_the_service_is_down()
        {
            // Port 1 on the loopback address gets no answer, so every call fails to connect.
            App.Start(serviceUrl: "http://127.0.0.1:1/");

            Assert.Null(await CaldaVexApi.LocationInfo(ParentCompany.BelriTor));
            Assert.Null(await CaldaVexApi.GetVendors("1"));
            Assert.Null(await CaldaVexApi.DeviceRaffleEntries("x"));
        }
    }
}
