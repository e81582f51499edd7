// Stand-in for the Azure Notification Hubs Android SDK (WindowsAzure.Messaging(.NotificationHubs)).
// Calls block, as the SDK's do, on HTTP to the hub stand-in at DeviceState.HubEndpoint (not the
// connection string's host): POST / DELETE {endpoint}hubs/{hub}/registrations.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Android.Content;
using DeviceStandIn;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WindowsAzure.Messaging
{
    public static class ConnectionString
    {
        public static string CreateUsingSharedAccessKeyWithListenAccess(Java.Net.URI endPoint, string listenAccessKey)
            => $"Endpoint={endPoint};SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey={listenAccessKey}";
    }

    public class Registration : Java.Lang.Object
    {
        public string RegistrationId, PNSHandle, URI;
        public IList<string> Tags;
    }

    public class TemplateRegistration : Registration { public string TemplateName, Template; }

    public class NotificationHub : Java.Lang.Object
    {
        private readonly string _hub;

        public NotificationHub(string notificationHubPath, string connectionString, Context context)
        {
            // Only the presence of the three keys is checked here, and the key value is never
            // kept; unlike the SDK, which signs each request with a SharedAccessSignature header
            // made from that key, requests from this stub carry no authorization.
            var keys = (connectionString ?? "").Split(';').Select(p => p.Split('=', 2)).Where(p => p.Length == 2 && p[1].Length > 0).Select(p => p[0].Trim()).ToList();
            foreach (var key in new[] { "Endpoint", "SharedAccessKeyName", "SharedAccessKey" })
                if (!keys.Contains(key)) throw new ArgumentException("Invalid connection string: no " + key);
            _hub = string.IsNullOrEmpty(notificationHubPath) ? throw new ArgumentException("notificationHubPath") : notificationHubPath;
        }

        private Uri Address(string rest)
        {
            var b = DeviceState.HubEndpoint.TrimEnd('/') + "/";
            return new Uri($"{b}hubs/{Uri.EscapeDataString(_hub)}/registrations{rest}");
        }

        private static JObject Send(HttpMethod method, Uri uri, object body)
        {
            if (!DeviceState.Current.HasInternet) throw new IOException("No network");
            using var client = new HttpClient();
            using var request = new HttpRequestMessage(method, uri);
            if (body != null) request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            using var response = client.Send(request);
            var text = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
            if (!response.IsSuccessStatusCode) throw new IOException($"Notification hub: {(int)response.StatusCode} {response.ReasonPhrase} {text}");
            return JObject.Parse(text);
        }

        public TemplateRegistration RegisterTemplate(string pnsHandle, string templateName, string template, params string[] tags)
        {
            if (string.IsNullOrWhiteSpace(pnsHandle) || string.IsNullOrWhiteSpace(templateName)) throw new ArgumentException("pnsHandle and templateName are required");
            var r = Send(HttpMethod.Post, Address(""), new { PnsHandle = pnsHandle, TemplateName = templateName, Template = template, Tags = tags ?? new string[0] });
            JToken F(string name) => r.GetValue(name, StringComparison.OrdinalIgnoreCase);
            var id = (string)F("RegistrationId") ?? throw new IOException("Notification hub answered without a RegistrationId: " + r);
            return new TemplateRegistration
            {
                RegistrationId = id,
                PNSHandle = (string)F("PnsHandle"),
                TemplateName = (string)F("TemplateName"),
                Template = (string)F("Template"),
                Tags = F("Tags")?.ToObject<List<string>>() ?? new List<string>(),
                URI = Address("/" + Uri.EscapeDataString(id)).ToString(),
            };
        }

        // Deletes every registration of the handle.
        public void UnregisterAll(string pnsHandle)
        {
            if (string.IsNullOrWhiteSpace(pnsHandle)) throw new ArgumentException("pnsHandle is required");
            Send(HttpMethod.Delete, Address("?pnsHandle=" + Uri.EscapeDataString(pnsHandle)), null);
        }
    }
}

namespace WindowsAzure.Messaging.NotificationHubs
{
    public interface INotificationMessage
    {
        IDictionary<string, string> Data { get; }
    }

    public interface INotificationListener
    {
        void OnPushNotificationReceived(Context context, INotificationMessage message);
    }
}
