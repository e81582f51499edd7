/*
 * Checks the wallet of pushed discounts: saving and restoring them, adding them from an opened
 * alert notification, and deleting or redeeming them. Pushes are sent as JSON payloads with a
 * title, a description, a Guid and a value. SavedDiscounts polls the phone's local database,
 * because saving happens in the background after a push.
 */
using System.Linq;
using CaldaVex.Core;
using CaldaVex.Models;
using DeviceStandIn;
using Xunit;

namespace CaldaVex.Tests
{
    public class WalletTests
    {
        /// <summary>
        /// Two discounts with different Guids, so both can be stored side by side.
        /// </summary>
        private const string TenOff = "pushJson={\"Title\":\"10% off\",\"Description\":\"Any pre-roll\",\"Guid\":\"g1\",\"Value\":10}";
        private const string FiveOff = "pushJson={\"Title\":\"5% off\",\"Description\":\"Glass\",\"Guid\":\"g2\",\"Value\":5}";

        /// <summary>The wallet's discounts in the phone's database, once there are this many.</summary>
        private static int SavedDiscounts(int count)
        {
            var saved = 0;
            // Polls up to 100 times, 100 ms apart. If the count never matches it returns the last
            // count read, which the caller's assertion then shows.
            for (int i = 0; i < 100 && saved != count; i++, System.Threading.Thread.Sleep(100))
                saved = new LocalDatabase().TryGet<Discount>().Result.Count();
            return saved;
        }

        [Fact]
        public void A_pushed_discount_is_kept_in_the_wallet_across_a_restart()
        {
            var dataDir = App.NewDataDir();
            var phone = App.Start(dataDir);

            phone.Do("push " + TenOff);
            Assert.Equal(1, SavedDiscounts(1));
            phone.Go("Wallet");
            Assert.True(phone.WaitFor("10% off"));

            phone = App.Start(dataDir);
            phone.Go("Wallet");
            Assert.True(phone.WaitFor("10% off"));
            Assert.Contains("Any pre-roll", phone.Screen());
        }

        [Fact]
        public void An_alert_push_posts_a_notification_whose_opening_adds_the_discount()
        {
            var phone = App.Start();

            phone.Do("push " + TenOff + " alertTitle=Deal alertMessage=Pre-roll deal");
            // Pushes that carry an alert title and message post a notification and do not add the
            // discount straight away.
            phone.Do("push " + FiveOff + " alertTitle=Deal alertMessage=New deal in your wallet");
            Assert.Contains("[2] Deal: New deal in your wallet", phone.Do("notifications"));
            // The wallet stays without the second discount until its notification is opened.
            Assert.DoesNotContain("5% off", phone.Go("Wallet"));

            phone.Do("open 2");
            // Opening notification 2 adds only that notification's discount, so one discount is
            // saved. The other notification stays posted.
            Assert.Equal(1, SavedDiscounts(1));
            phone.Go("McMinnville");
            phone.Go("Wallet");
            Assert.True(phone.WaitFor("5% off"));
            Assert.DoesNotContain("10% off", phone.Screen());
            Assert.Single(DeviceState.Current.Notifications);
        }

        [Fact]
        public void Delete_removes_a_discount_and_redeem_removes_one_only_after_OK()
        {
            var phone = App.Start();
            phone.Do("push " + TenOff);
            phone.Do("push " + FiveOff);
            Assert.Equal(2, SavedDiscounts(2));
            phone.Go("Wallet");

            // A right swipe on the first row reveals Delete, which removes the 10% discount.
            phone.Do("swipe " + App.N(phone.Screen(), "(swipe row)") + " right");
            var screen = phone.Tap("Delete");
            Assert.DoesNotContain("10% off", screen);

            // A left swipe reveals Redeem, which asks for confirmation first. Cancel keeps the
            // discount.
            phone.Do("swipe " + App.N(screen, "(swipe row)") + " left");
            Assert.Contains("Redeem 5% off?", phone.Tap("Redeem"));
            Assert.Contains("5% off", phone.Tap("Cancel"));

            phone.Tap("Redeem");
            screen = phone.Tap("OK");
            Assert.DoesNotContain("5% off", screen);
            // Once the last discount is redeemed, the wallet shows its empty notice.
            Assert.Contains("You currently do not have any discounts.", screen);
        }
    }
}
