/*
 * Checks how the app registers the device with the notification hub, and how settings and hub
 * administration use those registrations. DeviceRegistrations queries the hub's REST endpoint for
 * registrations under this device's FCM token. It polls because registration runs in the
 * background after start. Several tests keep a data directory across a second App.Start, to show
 * that settings or failed work carry over a restart. The last test works on the hub directly
 * through AzureNotificationHub, seeding registrations with Register.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CaldaVex.Base;
using CaldaVex.PushNotifications;
using DeviceStandIn;
using Newtonsoft.Json.Linq;
using ToolsetCore.Azure;
using ToolsetCore.Interfaces;
using Xunit;

namespace CaldaVex.Tests
{
    public class SettingsAndHubTests
    {
        /// <summary>
        /// The hub tag for the Astoria store, used to check whether that store is in or out of a
        /// registration.
        /// </summary>
        private const string Astoria = "LocationGuid:61036576-A426-4E04-9077-70885E060163";

        /// <summary>The device's registrations in the app's hub, once both templates are there.</summary>
        private static List<JToken> DeviceRegistrations(Func<List<JToken>, bool> until)
        {
            // The pnsHandle filter limits the result to this device's FCM token, and top=100
            // bounds the page returned.
            var url = $"{App.ServiceUrl}hubs/{PushNotificationConstants.HubName}/registrations?top=100&pnsHandle={DeviceState.Current.Identity.FcmToken}";
            List<JToken> registrations = null;
            // Polls up to 100 times, sleeping 100 ms after each fetch, so it waits about ten
            // seconds. If the condition never holds it returns the last list fetched, and the
            // caller's assertions then report the mismatch.
            for (int i = 0; i < 100 && (registrations == null || !until(registrations)); i++, Thread.Sleep(100))
                registrations = JObject.Parse(new HttpClient().GetStringAsync(url).Result)["Registrations"].ToList();
            return registrations;
        }

        [Fact]
        public void Start_registers_both_templates_with_every_store_and_the_device_tags()
        {
            App.Start();

            var registrations = DeviceRegistrations(x => x.Count == 2);

            // Sorting the template names makes the comparison independent of the order the hub
            // returns them in.
            Assert.Equal(new[] { "AlertNotifiactionPushTemplate", "BackgroundNotifiactionPushTemplate" }, registrations.Select(x => (string)x["TemplateName"]).OrderBy(x => x));
            foreach (var tags in registrations.Select(x => x["Tags"].Select(t => (string)t).ToList()))
            {
                // Both templates carry a tag for each of the six listed stores.
                Assert.Equal(6, tags.Count(t => t.StartsWith("LocationGuid:")));
                Assert.Contains($"DeviceId:{DeviceState.Current.Identity.DeviceId}", tags);
                Assert.Contains("PushVersion:4.0.0.0", tags);
            }
            // The saved copy of the registrations is written separately from the hub, so it gets
            // its own wait of up to five seconds.
            for (int i = 0; i < 50 && PersistentProperties.AzurePushRegistrations?.Count != 2; i++)
                Thread.Sleep(100);
            // The registration ids the app keeps must match the hub's ids, compared in sorted
            // order.
            Assert.Equal(registrations.Select(x => (string)x["RegistrationId"]).OrderBy(x => x), PersistentProperties.AzurePushRegistrations.Select(x => x.RegistrationId).OrderBy(x => x));
        }

        [Fact]
        public void A_registration_that_failed_is_made_at_the_next_start()
        {
            var dataDir = App.NewDataDir();
            var hub = App.ServiceUrl;
            // Port 1 on the loopback address gets no answer, so registration fails during this
            // start.
            Environment.SetEnvironmentVariable("NOTIFICATION_HUB_ENDPOINT", "http://127.0.0.1:1/");
            try
            {
                // The failure surfaces as the app's unhandled-error page.
                Assert.True(App.Start(dataDir).WaitFor("An unintended error occurred."));
            }
            finally
            {
                // The hub endpoint is restored in finally so later starts and tests reach the hub
                // even if the assertion throws.
                Environment.SetEnvironmentVariable("NOTIFICATION_HUB_ENDPOINT", hub);
            }

            // The second start uses the same data directory and must complete the registration
            // that failed before.
            App.Start(dataDir);
            Assert.Equal(2, DeviceRegistrations(x => x.Count == 2).Count);
        }

        [Fact]
        public void Settings_leave_out_a_registered_store_that_is_no_longer_listed()
        {
            var phone = App.Start();
            for (int i = 0; i < 100 && PersistentProperties.AzurePushRegistrations?.Count != 2; i++)
                Thread.Sleep(100);
            var registrations = PersistentProperties.AzurePushRegistrations;
            // An extra LocationGuid tag for a store that is not in the store list is added to each
            // saved registration, and then saved back.
            registrations.ForEach(x => x.Tags = x.Tags.Append("LocationGuid:00000000-0000-0000-0000-000000000000").ToList());
            PersistentProperties.AzurePushRegistrations = registrations;

            var settings = phone.Go("Settings");

            Assert.Contains("Astoria", settings);
            // The Settings page must skip the unknown store instead of failing on it.
            Assert.DoesNotContain("An unintended error occurred.", settings);
        }

        [Fact]
        public void Unticking_a_store_and_saving_registers_without_it_and_settings_keep_it_after_a_restart()
        {
            var dataDir = App.NewDataDir();
            var phone = App.Start(dataDir);
            // This waits for both registrations first, so the later poll can only see the ones
            // saved from Settings.
            DeviceRegistrations(x => x.Count == 2);
            var settings = phone.Go("Settings");
            phone.Do("type " + App.N(settings, "<Name>") + " Jane Doe");
            phone.Do("type " + App.N(settings, "<### ###-####>") + " 555 0100");
            phone.Do("type " + App.N(settings, "(date)") + " 1990-03-07");

            // Everything from the Astoria row onward is searched, so the first check box found
            // belongs to Astoria.
            var astoriaRow = settings.Split('\n').ToList().FindIndex(l => l.Trim() == "Astoria");
            phone.Do("check " + App.N(string.Join("\n", settings.Split('\n').Skip(astoriaRow)), "(check box)"));
            phone.Tap("Save");
            Assert.Equal("Done!", App.Toast);

            // Polling continues until both registrations have dropped the Astoria tag, because the
            // re-registration after Save is not immediate.
            var registrations = DeviceRegistrations(x => x.Count == 2 && x.All(r => !r["Tags"].Any(t => (string)t == Astoria)));
            // The birth date 1990-03-07 becomes the tag "DOB:03-07", which keeps the month and day
            // but drops the year.
            Assert.All(registrations, r => Assert.Contains("DOB:03-07", r["Tags"].Select(t => (string)t)));
            Assert.All(registrations, r => Assert.DoesNotContain(Astoria, r["Tags"].Select(t => (string)t)));

            phone = App.Start(dataDir);
            settings = phone.Go("Settings");
            Assert.Contains("(entry) Jane Doe", settings);
            Assert.Contains("(entry) 555 0100", settings);
            Assert.Contains("(date) 1990-03-07", settings);
            var lines = settings.Split('\n').ToList();
            // Each store's check box is on the line after the store's name. After the restart,
            // Astoria stays unticked and Veneta stays ticked.
            Assert.Contains("[ ]", lines[lines.FindIndex(l => l.Trim() == "Astoria") + 1]);
            Assert.Contains("[x]", lines[lines.FindIndex(l => l.Trim() == "Veneta") + 1]);
        }

        [Fact]
        public void A_vendor_account_kept_on_save_shows_the_vendor_menu_after_a_restart_with_its_tags()
        {
            var dataDir = App.NewDataDir();
            var phone = App.Start(dataDir);
            PersistentProperties.ListVendorNames = new List<string> { "GREEN RIDGE FARMS" };
            var settings = phone.Go("Settings");

            // The search starts at the "Vendor Account" label so that the check box found is that
            // account's.
            phone.Do("check " + App.N(settings.Substring(settings.IndexOf("Vendor Account")), "(check box)"));
            phone.Tap("Save");
            phone.Tap("Save");

            // The vendor tag joins the name's words with hyphens, so "GREEN RIDGE FARMS" becomes
            // "Vendor:GREEN-RIDGE-FARMS".
            Assert.Contains("Vendor:GREEN-RIDGE-FARMS", DeviceRegistrations(x => x.Count == 2 && x.All(r => r["Tags"].Any(t => ((string)t).StartsWith("Vendor:"))))[0]["Tags"].Select(t => (string)t));
            // A newline is appended so that a Vendor item on the menu's last line still matches "]
            // Vendor\n".
            Assert.Contains("] Vendor\n", App.Start(dataDir).Do("menu") + "\n");
        }

        [Fact]
        public void Device_code_shows_the_device_id_and_its_QR_code_until_closed()
        {
            var phone = App.Start();
            var settings = phone.Go("Settings");

            var popup = phone.Tap("Device Code");

            var id = DeviceState.Current.Identity.DeviceId;
            // The popup shows the device id indented by two spaces, above a 500x500 QR code of the
            // same id.
            Assert.Contains("  " + id, popup);
            Assert.Contains($"(QR code {id}, 500x500)", popup);
            // Close must return exactly the Settings screen that was there before the popup.
            Assert.Equal(settings, phone.Tap("Close"));
        }

        private static async Task Register(string handle, string tag)
        {
            // The hub name comes from the debug service's connection string, returned through the
            // out parameter.
            AzureConfig.GetConnectionString(DeployableServices.BelriTorDebug, out var hub);
            // Each registration uses a fixed template name and an empty template. Only the handle
            // and the single tag vary.
            var body = $"{{\"PnsHandle\":\"{handle}\",\"TemplateName\":\"t\",\"Template\":\"{{}}\",\"Tags\":[\"{tag}\"]}}";
            (await new HttpClient().PostAsync($"{App.ServiceUrl}hubs/{hub}/registrations", new StringContent(body, Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();
        }

        [Fact]
        public async Task Hub_admin_pages_past_100_filters_by_tag_and_handle_and_deletes_duplicates()
        {
            App.Start();
            var service = DeployableServices.BelriTorDebug;
            await AzureNotificationHub.DeleteAllRegistrations(service);
            var tag = "Batch:" + Guid.NewGuid().ToString("N");
            // The handles run handle-0 to handle-99 and wrap, so handles 0 to 29 get two
            // registrations each. The first five registrations carry the batch tag.
            for (int i = 0; i < 130; i++)
                await Register("handle-" + (i % 100), i < 5 ? tag : "other");

            // 130 registrations are more than one page of 100, so the count only comes out right
            // if paging works.
            Assert.Equal(130, (await AzureNotificationHub.GetRegistrations(service)).Count());
            Assert.Equal(5, (await AzureNotificationHub.GetRegistrations(service, tag)).Count());
            Assert.Equal(5, (await AzureNotificationHub.GetRegistrationsForTag(service, tag)).Count());
            // handle-7 was used at i = 7 and i = 107, so it has two registrations.
            Assert.Equal(2, (await AzureNotificationHub.GetRegistrationsForPNS(service, "handle-7")).Count());

            await AzureNotificationHub.DeleteDuplicateRegistrations(service);

            var left = (await AzureNotificationHub.GetRegistrations(service)).ToList();
            // Deleting duplicates leaves one registration per handle: 100 in all.
            Assert.Equal(100, left.Count);
            Assert.Equal(100, left.Select(x => x.PnsHandle).Distinct().Count());
            // The registration kept for handle-0 is the tagged one from i = 0, not the later
            // untagged one from i = 100.
            Assert.Contains(tag, (await AzureNotificationHub.GetRegistrationsForPNS(service, "handle-0")).Single().Tags);

            await AzureNotificationHub.DeleteAllRegistrations(service);
            Assert.Empty(await AzureNotificationHub.GetRegistrations(service));
        }
    }
}
