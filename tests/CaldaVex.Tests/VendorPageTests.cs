/*
 * Checks the Vendor page for vendor accounts: picking a vendor by scanning, the saved QOH report
 * PDF, par levels, invoice logs, messages and deleting a vendor. Vendor status and vendor names
 * are set in PersistentProperties between two App.Start calls on the same data directory, so the
 * second start reads them. The page then has to be visited several times, with another page in
 * between, before its vendor data is there.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CaldaVex.Base;
using DeviceStandIn;
using Xunit;

namespace CaldaVex.Tests
{
    public class VendorPageTests
    {
        /// <summary>A vendor account with these vendor codes, on the Vendor page once the vendors are cached.</summary>
        private static Phone StartVendorPage(params string[] vendors)
        {
            // A fresh data directory keeps settings and cached files from other tests out.
            var dataDir = App.NewDataDir();
            App.Start(dataDir);
            PersistentProperties.IsVendor = true;
            PersistentProperties.ListVendorNames = vendors.ToList();
            // Restarting makes the app start with the vendor flag and names just saved.
            var phone = App.Start(dataDir);
            phone.Go("Vendor");
            phone.Go("McMinnville");
            phone.Go("Vendor");
            return phone;
        }

        [Fact]
        public void A_scanned_vendor_code_is_selected_and_its_report_is_saved_and_shown_as_a_pdf()
        {
            var dataDir = App.NewDataDir();
            App.Start(dataDir);
            PersistentProperties.IsVendor = true;
            var phone = App.Start(dataDir);
            phone.Go("Vendor");

            // The scanned code is lower case, but it is stored and shown in upper case.
            phone.Do("scan green ridge farms");
            Assert.Contains("(picker) GREEN RIDGE FARMS of [0: GREEN RIDGE FARMS]", phone.Tap("qr_code_icon"));
            Assert.Equal(new List<string> { "GREEN RIDGE FARMS" }, PersistentProperties.ListVendorNames);

            // The next appearance caches the vendor, the one after shows its report.
            phone.Go("McMinnville");
            phone.Go("Vendor");
            phone.Go("McMinnville");
            phone.Go("Vendor");
            // The report is written to the app's cache folder under the data directory.
            var pdf = Path.Combine(DeviceState.Current.DataDir, "files", "Cache", "QOH-report.pdf");
            // The viewer address embeds the URL-encoded file path of the saved report.
            Assert.True(phone.WaitFor("showing: file:///android_asset/pdfjs/web/viewer.html?file=file:///" + System.Net.WebUtility.UrlEncode(pdf)));
            Assert.DoesNotContain("error: net::", phone.Screen());
            var text = Encoding.ASCII.GetString(File.ReadAllBytes(pdf));
            Assert.StartsWith("%PDF", text);
            // PDF string literals escape parentheses with backslashes, so "(3)" appears as "\(3\)"
            // in the raw bytes.
            Assert.Contains(@"\(3\) Sour Diesel 3.5g", text);
            // Huckleberry belongs to another vendor, so its absence shows the report covers only
            // the selected vendor.
            Assert.DoesNotContain("Huckleberry", text);
        }

        [Fact]
        public void Par_levels_list_their_limits_and_show_products_with_low_ones_red_and_invoice_logs_list_payments()
        {
            var phone = StartVendorPage("GREEN RIDGE FARMS");

            var parLevels = phone.Tap("(tab) Par Levels");
            Assert.Contains("Flower 3.5g", parLevels);
            Assert.Contains("Max Strains:", parLevels);

            var products = phone.Do("tap " + App.N(parLevels, "icon_about.png"));
            var lines = products.Split('\n').ToList();
            // The row line sits just above the product line. The row for the "(3)" quantity has a
            // red ARGB background and the row for "(12)" has none.
            Assert.Contains("(row) (background #FFFF0000)", lines[lines.FindIndex(l => l.Contains("(3) Sour Diesel")) - 1]);
            Assert.DoesNotContain("background", lines[lines.FindIndex(l => l.Contains("(12) Blue Dream")) - 1]);

            phone.Do("back");
            var invoices = phone.Tap("(tab) Invoice Logs");
            Assert.Contains("May flower order", invoices);
            Assert.Contains("500.00", invoices);

            // Confirming the delete removes the vendor, so opening its par-level products
            // afterwards fails with an error toast.
            phone.Tap("(tab) Par Levels");
            phone.Tap("delete_icon");
            phone.Tap("OK");
            phone.Do("tap " + App.N(phone.Screen(), "icon_about.png"));
            Assert.Equal("Error loading vendor...", App.Toast);
        }

        [Fact]
        public void Messages_show_in_a_popup_a_vendor_without_them_gets_an_error_and_delete_asks_first()
        {
            var phone = StartVendorPage("COAST EDIBLES", "GREEN RIDGE FARMS");

            phone.Do("pick " + App.N(phone.Screen(), "(picker) COAST") + " 1");
            Assert.Contains("Blue Dream is selling fast", phone.Tap("icon_mail"));
            phone.Do("back");
            phone.Do("pick " + App.N(phone.Screen(), "(picker) GREEN") + " 0");
            phone.Tap("icon_mail");
            Assert.Equal("Error loading vendor messages...", App.Toast);

            // Delete asks for confirmation before removing anything.
            Assert.Contains("Are you sure you want to delete this vendor?", phone.Tap("delete_icon"));
            // After OK, one vendor is left in both the picker and the saved list.
            Assert.Contains("(picker) GREEN RIDGE FARMS of [0: GREEN RIDGE FARMS]", phone.Tap("OK"));
            Assert.Equal(new List<string> { "GREEN RIDGE FARMS" }, PersistentProperties.ListVendorNames);
        }
    }
}
