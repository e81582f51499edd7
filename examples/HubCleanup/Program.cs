// Example: the hub admin calls of ToolsetCore against the push hub stand-in (stubs/Server, reached
// through NOTIFICATION_HUB_ENDPOINT). It adds one device twice and another once, lists the
// registrations, deletes the duplicates (one kept per PNS handle) and lists them again.
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using DeviceStandIn;
using ToolsetCore.Azure;
using ToolsetCore.Interfaces;

public static class Program
{
    public static async Task Main()
    {
        var service = DeployableServices.BelriTor;
        AzureConfig.GetConnectionString(service, out var hubName);

        using (var http = new HttpClient())
        {
            foreach (var handle in new[] { "handle-A", "handle-A", "handle-B" })
            {
                var body = $"{{\"PnsHandle\":\"{handle}\",\"TemplateName\":\"example\",\"Template\":\"{{}}\",\"Tags\":[\"DeviceId:{handle}\"]}}";
                var response = await http.PostAsync($"{DeviceState.HubEndpoint.TrimEnd('/')}/hubs/{hubName}/registrations", new StringContent(body, Encoding.UTF8, "application/json"));
                response.EnsureSuccessStatusCode();
            }
        }

        await Print("before", service);
        await AzureNotificationHub.DeleteDuplicateRegistrations(service);
        await Print("after deleting duplicates", service);
    }

    private static async Task Print(string title, DeployableServices service)
    {
        var registrations = (await AzureNotificationHub.GetRegistrations(service)).ToList();
        Console.WriteLine($"{title}: {registrations.Count} registration(s)");
        registrations.ForEach(x => Console.WriteLine($"  {x.RegistrationId}  {x.PnsHandle}  {string.Join(",", x.Tags)}"));
    }
}
