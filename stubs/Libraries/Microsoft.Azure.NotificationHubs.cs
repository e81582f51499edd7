// Stand-in for Microsoft.Azure.NotificationHubs (NotificationHubClient, RegistrationDescription and
// its FCM kinds, CollectionQueryResult): a REST client of the push hub stand-in in stubs/Server,
// reached at DeviceState.HubEndpoint rather than at the connection string's host; the hub name
// from the constructor picks the hub, and requests carry a SharedAccessSignature made from the
// connection string's key. A failed call throws, as the real client does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using DeviceStandIn;
using Microsoft.Azure.NotificationHubs.Messaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.Azure.NotificationHubs.Messaging
{
    public class MessagingException : Exception
    {
        public MessagingException(string message) : base(message) { }
    }

    public class MessagingEntityNotFoundException : MessagingException
    {
        public MessagingEntityNotFoundException(string message) : base(message) { }
    }
}

namespace Microsoft.Azure.NotificationHubs
{
    public abstract class RegistrationDescription
    {
        public string RegistrationId { get; set; }
        /// <summary>The device's channel (FCM registration token).</summary>
        public string PnsHandle { get; set; }
        public ISet<string> Tags { get; set; } = new HashSet<string>();
    }

    public class FcmRegistrationDescription : RegistrationDescription
    {
        public FcmRegistrationDescription(string fcmRegistrationId, IEnumerable<string> tags = null)
        {
            PnsHandle = fcmRegistrationId;
            Tags = new HashSet<string>(tags ?? Enumerable.Empty<string>());
        }
    }

    public class FcmTemplateRegistrationDescription : FcmRegistrationDescription
    {
        public FcmTemplateRegistrationDescription(string fcmRegistrationId, string jsonPayload, IEnumerable<string> tags = null)
            : base(fcmRegistrationId, tags) => BodyTemplate = jsonPayload;

        public string TemplateName { get; set; }
        public string BodyTemplate { get; set; }
    }

    public sealed class CollectionQueryResult<T> : IEnumerable<T>
    {
        readonly List<T> _items;
        internal CollectionQueryResult(List<T> items, string continuationToken) { _items = items; ContinuationToken = continuationToken; }

        /// <summary>Null on the last page.</summary>
        public string ContinuationToken { get; }
        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class NotificationHubClient
    {
        static readonly HttpClient Http = new HttpClient();
        readonly string _hubPath, _keyName, _key;

        public NotificationHubClient(string connectionString, string notificationHubPath)
        {
            if (string.IsNullOrWhiteSpace(notificationHubPath)) throw new ArgumentNullException(nameof(notificationHubPath));
            var parts = (connectionString ?? throw new ArgumentNullException(nameof(connectionString)))
                .Split(';', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2))
                .ToDictionary(p => p[0].Trim(), p => p.Length > 1 ? p[1].Trim() : "", StringComparer.OrdinalIgnoreCase);
            if (!parts.TryGetValue("Endpoint", out var endpoint) || !Uri.IsWellFormedUriString(endpoint, UriKind.Absolute)
                || !parts.TryGetValue("SharedAccessKeyName", out _keyName) || !parts.TryGetValue("SharedAccessKey", out _key))
                throw new ArgumentException("The connection string needs Endpoint, SharedAccessKeyName and SharedAccessKey.", nameof(connectionString));
            _hubPath = notificationHubPath;
        }

        string Registrations
        {
            get
            {
                var root = DeviceState.HubEndpoint;
                return (root.EndsWith("/") ? root : root + "/") + "hubs/" + Uri.EscapeDataString(_hubPath) + "/registrations";
            }
        }

        public Task<CollectionQueryResult<RegistrationDescription>> GetAllRegistrationsAsync(int top) => QueryAsync(null, null, null, top);
        public Task<CollectionQueryResult<RegistrationDescription>> GetAllRegistrationsAsync(string continuationToken, int top) => QueryAsync(null, null, continuationToken, top);
        public Task<CollectionQueryResult<RegistrationDescription>> GetRegistrationsByTagAsync(string tag, int top) => QueryAsync("tag", tag, null, top);
        public Task<CollectionQueryResult<RegistrationDescription>> GetRegistrationsByTagAsync(string tag, string continuationToken, int top) => QueryAsync("tag", tag, continuationToken, top);
        public Task<CollectionQueryResult<RegistrationDescription>> GetRegistrationsByChannelAsync(string pnsHandle, int top) => QueryAsync("pnsHandle", pnsHandle, null, top);
        public Task<CollectionQueryResult<RegistrationDescription>> GetRegistrationsByChannelAsync(string pnsHandle, string continuationToken, int top) => QueryAsync("pnsHandle", pnsHandle, continuationToken, top);

        public async Task DeleteRegistrationAsync(string registrationId)
        {
            if (string.IsNullOrEmpty(registrationId)) throw new ArgumentNullException(nameof(registrationId));
            await SendAsync(HttpMethod.Delete, Registrations + "/" + Uri.EscapeDataString(registrationId), null);
        }

        public async Task<T> UpdateRegistrationAsync<T>(T registration) where T : RegistrationDescription
        {
            if (string.IsNullOrEmpty(registration?.RegistrationId)) throw new ArgumentNullException(nameof(registration), "The registration needs its RegistrationId.");
            var reply = await SendAsync(HttpMethod.Put, Registrations + "/" + Uri.EscapeDataString(registration.RegistrationId), ToJson(registration));
            return (T)FromJson(JObject.Parse(reply));
        }

        async Task<CollectionQueryResult<RegistrationDescription>> QueryAsync(string filter, string value, string continuationToken, int top)
        {
            if (filter != null && string.IsNullOrEmpty(value)) throw new ArgumentNullException(filter);
            if (top <= 0) throw new ArgumentOutOfRangeException(nameof(top));
            var query = new List<string> { "top=" + top };
            if (continuationToken != null) query.Add("continuationToken=" + Uri.EscapeDataString(continuationToken));
            if (filter != null) query.Add(filter + "=" + Uri.EscapeDataString(value));
            var page = JObject.Parse(await SendAsync(HttpMethod.Get, Registrations + "?" + string.Join("&", query), null));
            var items = (page["Registrations"] as JArray ?? new JArray()).Select(r => FromJson((JObject)r)).ToList();
            var token = page["ContinuationToken"];
            return new CollectionQueryResult<RegistrationDescription>(items, token == null || token.Type == JTokenType.Null ? null : (string)token);
        }

        async Task<string> SendAsync(HttpMethod method, string url, JObject body)
        {
            using var request = new HttpRequestMessage(method, url);
            request.Headers.TryAddWithoutValidation("Authorization", SharedAccessSignature(url));
            if (body != null) request.Content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json");
            using var response = await Http.SendAsync(request);
            var text = await response.Content.ReadAsStringAsync();
            if (response.StatusCode == HttpStatusCode.NotFound)
                throw new MessagingEntityNotFoundException($"{method} {url}: not found. {text}");
            if (!response.IsSuccessStatusCode)
                throw new MessagingException($"{method} {url}: {(int)response.StatusCode} {response.ReasonPhrase}. {text}");
            return text;
        }

        string SharedAccessSignature(string url)
        {
            var resource = WebUtility.UrlEncode(new Uri(url).GetLeftPart(UriPartial.Path).ToLowerInvariant());
            var expiry = DateTimeOffset.UtcNow.AddMinutes(20).ToUnixTimeSeconds();
            using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(_key));
            var signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(resource + "\n" + expiry)));
            return $"SharedAccessSignature sr={resource}&sig={WebUtility.UrlEncode(signature)}&se={expiry}&skn={_keyName}";
        }

        /// <summary>
        /// Registrations are sent here as one flat JSON object with a single Template field,
        /// whereas the real client exchanges them with the hub as Atom XML entries.
        /// </summary>
        static JObject ToJson(RegistrationDescription registration)
        {
            var template = registration as FcmTemplateRegistrationDescription;
            return new JObject
            {
                ["RegistrationId"] = registration.RegistrationId,
                ["PnsHandle"] = registration.PnsHandle,
                ["TemplateName"] = template?.TemplateName,
                ["Template"] = template?.BodyTemplate,
                ["Tags"] = new JArray((registration.Tags ?? new HashSet<string>()).ToArray())
            };
        }

        /// <summary>
        /// Every registration read back becomes an FCM description, picked only by whether a
        /// template or template name is present, whereas the real client returns the description
        /// type that matches the registration's own platform.
        /// </summary>
        static RegistrationDescription FromJson(JObject json)
        {
            var handle = (string)json["PnsHandle"];
            var tags = json["Tags"]?.Type == JTokenType.Array ? json["Tags"].Values<string>() : null;
            var template = (string)json["Template"];
            var templateName = (string)json["TemplateName"];
            RegistrationDescription registration = template == null && templateName == null
                ? new FcmRegistrationDescription(handle, tags)
                : new FcmTemplateRegistrationDescription(handle, template, tags) { TemplateName = templateName };
            registration.RegistrationId = (string)json["RegistrationId"];
            return registration;
        }
    }
}
