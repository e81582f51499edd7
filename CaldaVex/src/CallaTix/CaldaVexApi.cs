using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using CaldaVex.Base;
using CaldaVex.Models;
using CaldaVex.Views;
using Newtonsoft.Json;

namespace CaldaVex.CallaTix
{
    /// <summary>
    /// Calls of the shop's web service at PersistentProperties.ServiceUrl. Every call returns null
    /// when the service cannot be reached or answers with an error; lists come back empty, not
    /// null, when nothing matches.
    /// </summary>
    public static class CaldaVexApi
    {
        static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// Replace, so that properties whose getters hand out a default object (RaffleEntry.Raffle)
        /// are set through their setters instead of filling that throwaway default.
        /// </summary>
        static readonly JsonSerializerSettings ReadSettings = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace };

        public static Task<List<LocationInfo>> LocationInfo(ParentCompany parentCompany) =>
            Send<List<LocationInfo>>(HttpMethod.Get, $"locations?parentCompany={parentCompany}");

        /// <summary>
        /// The service refuses a second entry by one device in one raffle on one day, so that
        /// entry gives null.
        /// </summary>
        public static Task<RaffleEntry> PostRaffleEntry(string locationGuid, RaffleEntry entry) =>
            Send<RaffleEntry>(HttpMethod.Post, $"raffles/entries?locationGuid={Escape(locationGuid)}", new
            {
                entry.RaffleId,
                entry.DeviceId,
                entry.ContactName,
                entry.PhoneNumber,
                entry.Email
            });

        public static Task<List<RaffleEntry>> DeviceRaffleEntries(string deviceId) =>
            Send<List<RaffleEntry>>(HttpMethod.Get, $"raffles/entries?deviceId={Escape(deviceId)}");

        public static Task<List<Vendor>> GetVendors(string id) =>
            Send<List<Vendor>>(HttpMethod.Get, $"vendors?id={Escape(id)}");

        /// <summary>
        /// Null also when no vendor has that name.
        /// </summary>
        public static Task<Vendor> GetVendorByName(string locationGuid, ParentCompany parentCompany, string name) =>
            Send<Vendor>(HttpMethod.Get, $"vendors/byname?locationGuid={Escape(locationGuid)}&parentCompany={parentCompany}&name={Escape(name)}");

        public static Task<List<GBProduct>> GetProductsForVendor(string locationGuid, long vendorId) =>
            Send<List<GBProduct>>(HttpMethod.Get, $"products?locationGuid={Escape(locationGuid)}&vendorId={vendorId}");

        public static Task<List<GBProduct>> ProductsForParLevel(string locationGuid, long vendorId, long parLevelDefinitionId) =>
            Send<List<GBProduct>>(HttpMethod.Get, $"products/parlevel?locationGuid={Escape(locationGuid)}&vendorId={vendorId}&parLevelDefinitionId={parLevelDefinitionId}");

        public static Task<List<ParLevelDefinition>> GetParLevelDefs(long vendorId, string locationGuid) =>
            Send<List<ParLevelDefinition>>(HttpMethod.Get, $"parlevels?vendorId={vendorId}&locationGuid={Escape(locationGuid)}");

        public static Task<List<PaymentLog>> GetPaymentLogsForVendor(string locationGuid, long vendorId) =>
            Send<List<PaymentLog>>(HttpMethod.Get, $"paymentlogs?locationGuid={Escape(locationGuid)}&vendorId={vendorId}");

        public static Task<List<VendorMessage>> GetVendorMessages(string locationGuid, long vendorId) =>
            Send<List<VendorMessage>>(HttpMethod.Get, $"messages?locationGuid={Escape(locationGuid)}&vendorId={vendorId}");

        /// <summary>
        /// Only builds the address of the Q.O.H. report, a PDF that the web view downloads.
        /// </summary>
        public static string GetQOHPath(string locationGuid, long vendorId) =>
            Url($"reports/qoh?locationGuid={Escape(locationGuid)}&vendorId={vendorId}");

        static string Url(string path) => $"{PersistentProperties.ServiceUrl.TrimEnd('/')}/caldavexapi/{path}";

        static string Escape(string value) => Uri.EscapeDataString(value ?? "");

        static async Task<T> Send<T>(HttpMethod method, string path, object body = null) where T : class
        {
            try
            {
                using (var request = new HttpRequestMessage(method, Url(path)))
                {
                    if (body != null)
                    {
                        request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                    }
                    using (var response = await Client.SendAsync(request))
                    {
                        if (!response.IsSuccessStatusCode)
                        {
                            return null;
                        }
                        return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync(), ReadSettings);
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
