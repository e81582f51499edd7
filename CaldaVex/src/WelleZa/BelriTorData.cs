/*
 * Supplies the BelriTor store locations, loading them once from CaldaVexApi and caching them in a
 * static list shared by all instances. FillLocations waits for internet access, fetches the list
 * on its first call and returns the cached list after that. GetLocationList returns that cache
 * once it is filled, and otherwise a built-in list of six stores. Only after FillLocations has
 * finished does GetLocationList return server data.
 */
using FFImageLoading.Forms;
using CaldaVex;
using CaldaVex.Base;
using CaldaVex.CallaTix;
using CaldaVex.Models;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WelleZa
{
	public class BelriTorData : ILocationData, IInjection
	{
		/// <summary>
		/// Public constant that is also the GUID of the McMinnville entry in the built-in list.
		/// </summary>
		public const string LOCATION_GUID = "1CC87F18-3186-4045-A62E-6FC3B276165B";

		static List<LocationInfo> _locations;

		public static async System.Threading.Tasks.Task<List<LocationInfo>> FillLocations()
		{
			// Polls once a second with no timeout, so the task never completes while the device
			// stays offline.
			while (Connectivity.NetworkAccess != NetworkAccess.Internet)
				await System.Threading.Tasks.Task.Delay(1000);

			// Only a null cache triggers a fetch, so an empty list from the API is cached and
			// never fetched again. Two callers that both see null each fetch, and the later
			// assignment wins.
			if (_locations == null)
				_locations = await CaldaVexApi.LocationInfo(ParentCompany.BelriTor);

			return _locations;
		}

		public List<LocationInfo> GetLocationList()
		{
			// The built-in list is created anew on every call and never stored in _locations, so
			// it does not stop a later FillLocations from fetching.
			if (_locations != null)
				return _locations;
			else
				return new List<LocationInfo>
				{
					new LocationInfo(){ Name = "McMinnville", AppDisplayName = "McMinnville", Email = "store-a@shop.example", Phone = "(555) 010-0001", State = "OR", StreetAddress = "100 Main Street", City = "McMinnville", Zip = "97367", Latitude = 45.19880697285448, Longitude = -123.2055595158326, Tag = "9am–9pm, All Week", Website = "https://www.shop.example/", GUID = LOCATION_GUID},
					new LocationInfo(){ Name = "Lincoln City", AppDisplayName = "Lincoln City", Email = "store-b@shop.example", Phone = "(555) 010-0002", State = "OR", StreetAddress = "200 Harbor Road", City = "Lincoln City", Zip = "97367", Latitude = 44.96506114808756, Longitude = -124.0172988959285, Tag = "8am–8pm, All Week", Website = "https://www.shop.example/", GUID = "58F55F2E-451C-4545-BDC8-3CF407F7F80A"},
					new LocationInfo(){ Name = "Astoria", AppDisplayName = "Astoria", Email = "store-b@shop.example", Phone = null, State = "OR", StreetAddress = "300 River Drive", City = "Astoria", Zip = "97103", Latitude = 46.18498, Longitude = -123.85836, Tag = "8am–10pm, All Week", Website = "https://www.shop.example/", GUID = "61036576-A426-4E04-9077-70885E060163"},
					new LocationInfo(){ Name = "Greeley", AppDisplayName = "PDX Greely", Email = "store-b@shop.example", Phone = "(555) 010-0003", State = "OR", StreetAddress = "400 North Avenue", City = "Portland", Zip = "97217", Latitude = 45.56605, Longitude = -122.69552, Tag = "8am–10pm, All Week", Website = "https://www.shop.example/", GUID = "F10EFC0E-3E18-4E06-A222-F1589B5487D7"},
					new LocationInfo(){ Name = "Veneta", AppDisplayName = "Veneta", Email = "store-c@shop.example", Phone = "(555) 010-0004", State = "OR", StreetAddress = "500 Valley Road Suite 1B", City = "Veneta", Zip = "97487", Latitude = 44.05357, Longitude = -123.32396, Tag = "Sunday - Thrusday 8am-9pm Friday-Saturady 8am-10pm", Website = "https://www.shop.example/", GUID = "92BD019D-3DBF-4363-88F4-B827EA9F73E5"},
					new LocationInfo(){ Name = "Multnomah", AppDisplayName = "PDX Multnomah", Email = "store-b@shop.example", Phone = "(555) 010-0005", State = "OR", StreetAddress = "600 Southwest Boulevard", City = "Portland", Zip = "97219", Latitude = 45.46664, Longitude = -122.70796, Tag = "8am-10pm, All Week", Website = "https://www.shop.example/", GUID = "A61C48E6-2781-4B1B-951F-747C40A4D2D5"},
				};
		}
	}
}
