/*
 * Checks the vendor list with its product popup, and raffle entry by scanning codes, including the
 * contact prompts, the once-a-day rule, a declined camera permission and codes that are not
 * raffles. Codes are queued with "scan" before the scan page is opened, and the outcome is read
 * from the screen, App.Toast or DeviceState.
 */
using System.Linq;
using DeviceStandIn;
using Xunit;

namespace CaldaVex.Tests
{
    public class VendorsAndRaffleTests
    {
        [Fact]
        public void Vendors_list_the_service_vendors_and_a_tap_shows_the_vendor_products()
        {
            var phone = App.Start();
            var vendors = phone.Go("Vendors & Products");
            Assert.Contains("GREEN RIDGE FARMS", vendors);
            Assert.Contains("HIGH DESERT GLASS", vendors);

            var products = phone.Tap("COAST EDIBLES");
            Assert.Contains("== (popup) ==", products);
            // The popup lists products with their quantity in parentheses.
            Assert.Contains("(20) Huckleberry Gummies 10 x 5mg", products);

            phone.Do("back");
            phone.Tap("HIGH DESERT GLASS");
            // A vendor with no products gets a toast instead of a popup.
            Assert.Equal("No products found...", App.Toast);
        }

        [Fact]
        public void A_raffle_code_asks_for_the_contact_once_and_enters_each_raffle_once_a_day()
        {
            var phone = App.Start();
            // One code names two raffle ids, 1 and 2, so a single scan enters both raffles.
            phone.Do("scan raffleid:1:2");
            phone.Go("Scan Code (10k Raffle)");
            // The name, email and phone number are asked for one after another. Each is typed into
            // the prompt's field and confirmed with OK.
            Assert.True(phone.WaitFor("Please enter your name."));
            phone.Do("type 1 Jane Doe");
            phone.Tap("OK");
            Assert.True(phone.WaitFor("Please enter either your email."));
            phone.Do("type 1 jane@example.com");
            phone.Tap("OK");
            Assert.True(phone.WaitFor("Please enter either your phone number."));
            phone.Do("type 1 555 0100");
            phone.Tap("OK");
            Assert.Equal("You've entered 2 raffles!", App.Toast);

            phone.Do("scan raffleid:1:2");
            // The contact is not asked for again, and the repeat scan on the same day is refused
            // without a popup.
            Assert.DoesNotContain("(popup)", phone.Go("Scan Code (10k Raffle)"));
            Assert.Equal("You can only enter a raffle once a day...", App.Toast);

            var entries = phone.Go("Raffle Entries");
            Assert.Contains("10K Giveaway", entries);
            Assert.Contains("Glass Week Raffle", entries);
            // Both entries belong to McMinnville, so its name appears on two lines.
            Assert.Equal(2, entries.Split('\n').Count(l => l.Trim() == "McMinnville"));
        }

        [Fact]
        public void A_code_that_is_no_raffle_does_nothing()
        {
            var phone = App.Start();
            phone.Do("scan hello");

            var screen = phone.Go("Scan Code (10k Raffle)");

            Assert.StartsWith("== McMinnville ==", screen);
            // A code that is not a raffle raises no toast and the scan page just goes back.
            Assert.Null(DeviceState.Current.CurrentToast);
        }

        [Fact]
        public void A_refused_camera_ends_the_scan_after_the_alert()
        {
            var phone = App.Start();
            phone.Do("permit Camera denied");
            phone.Do("scan raffleid:1");

            Assert.Contains("Camera permission is needed for this feature", phone.Go("Scan Code (10k Raffle)"));
            // After the alert is dismissed, the app goes back to the store page.
            Assert.StartsWith("== McMinnville ==", phone.Tap("Ok"));

            // The queued code is still in NextScan, so no scan was made after the refusal.
            Assert.Equal("raffleid:1", DeviceState.Current.NextScan);
            Assert.Null(DeviceState.Current.CurrentToast);
        }

        [Fact]
        public void A_device_without_entries_shows_the_notice_and_says_no_raffles_found()
        {
            var phone = App.Start();

            var entries = phone.Go("Raffle Entries");

            Assert.Contains("You currently do not have any raffle entries.", entries);
            // An empty list also raises a toast, besides the notice on the page.
            Assert.Equal("No raffles found", App.Toast);
        }
    }
}
