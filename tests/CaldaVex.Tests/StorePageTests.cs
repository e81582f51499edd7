/*
 * Checks the store page: the details it shows, the addresses its buttons open, and the store
 * shortcuts. It also covers the location permission check and the carousel timer. The tests tap by
 * label and read App.Opened or App.Toast, and the carousel test watches the screen over time.
 */
using System.Threading;
using Xunit;

namespace CaldaVex.Tests
{
    public class StorePageTests
    {
        [Fact]
        public void Store_page_shows_the_store_and_its_buttons_open_its_addresses()
        {
            var phone = App.Start();
            var screen = phone.Screen();
            Assert.Contains("100 Main Street, McMinnville, OR 97367", screen);
            Assert.Contains("9am–9pm, All Week", screen);
            Assert.Contains("Daily Deals", screen);

            // The six buttons are tapped in order, and App.Opened must list their addresses in
            // that same order.
            foreach (var button in new[] { "DIRECTIONS", "WEBSITE", "CALL", "insta_icon", "leafly_icon", "dutchie_icon" })
                phone.Tap(button);

            // The directions address carries the street and city URL-encoded as the destination
            // and the phone's position as the start. The call address uses the tel: scheme.
            Assert.Equal(new[]
            {
                "http://maps.google.com/?daddr=100%20Main%20Street,McMinnville,+OR&saddr=45.2088,-123.1987",
                "https://www.shop.example/mcminnville",
                "tel:(555) 010-0001",
                "https://instagram.example/mcminnville",
                "https://leafly.example/mcminnville",
                "https://dutchie.example/mcminnville",
            }, App.Opened);
        }

        [Fact]
        public void A_shortcut_opens_that_store_and_a_store_without_phone_hides_CALL()
        {
            var phone = App.Start();

            var screen = phone.Tap("astoria_logo");

            Assert.StartsWith("== Astoria ==", screen);
            // Astoria has no phone number, so the CALL button is not shown.
            Assert.DoesNotContain("CALL", screen);
            // The shortcut for the store that was left now appears among the logos.
            Assert.Contains("mcminnville_logo", screen);
        }

        [Fact]
        public void Directions_without_location_permission_warn_and_open_nothing()
        {
            var phone = App.Start();
            phone.Do("permit LocationWhenInUse denied");

            phone.Tap("DIRECTIONS");

            Assert.Equal("The apps Location Permission is not granted...", App.Toast);
            // The permission check stops before any address is opened.
            Assert.Empty(App.Opened);
        }

        [Fact]
        public void Carousel_moves_on_every_six_seconds_wrapping_to_the_first_block_until_swiped()
        {
            var phone = App.Start();
            phone.Tap("astoria_logo");

            // The 9-second limit is longer than one 6-second step. Reaching 2 of 2 and then 1 of 2
            // shows the carousel wraps back to the first block.
            Assert.True(phone.WaitFor("(carousel 2 of 2)", 9));
            Assert.True(phone.WaitFor("(carousel 1 of 2)", 9));

            // A swipe stops the loop once the step already waiting has run.
            phone.Do("swipe " + App.N(phone.Screen(), "(carousel") + " left");
            // The first 7-second wait lets the pending step finish. The second wait then shows
            // that nothing moves any more.
            Thread.Sleep(7000);
            var stopped = phone.Screen();
            Thread.Sleep(7000);
            Assert.Equal(stopped, phone.Screen());
        }
    }
}
