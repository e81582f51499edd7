/*
 * Lists, deletes and updates registrations on the notification hub chosen by a DeployableServices
 * value. Every method builds its own NotificationHubClient from AzureConfig, so calls share no
 * client state. The listing methods fetch pages of at most 100 by following the continuation
 * token. The two bulk deletes first fetch the full list through GetRegistrations and then remove
 * registrations one ID at a time through DeleteRegistration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Azure.NotificationHubs;
using ToolsetCore.Interfaces;

namespace ToolsetCore.Azure
{
	public class AzureNotificationHub
	{

		public static async Task DeleteAllRegistrations(DeployableServices service)
		{
			var registrations = await GetRegistrations(service, "");

			// Every delete is awaited, so this method returns once they have finished and their
			// exceptions reach the caller.
			await Task.WhenAll(registrations.Select(x => DeleteRegistration(service, x.RegistrationId)));
		}

		public static async Task DeleteDuplicateRegistrations(DeployableServices service)
		{
			var registrations = await GetRegistrations(service, "");

			// Registrations are grouped by device handle. In each group the first is kept and the
			// rest are deleted, so three registrations sharing a handle leave one.
			var groups = registrations.GroupBy(x => x.PnsHandle).ToDictionary(x => x.Key, y => y.ToList());

			foreach (var kv in groups)
			{
				if (kv.Value.Count > 1)
				{
					// Each delete is blocked on with Wait before the next one starts, so these
					// deletes run one after another, unlike the concurrent deletes in
					// DeleteAllRegistrations.
					kv.Value.Skip(1).ToList().ForEach(reg => DeleteRegistration(service, reg.RegistrationId).Wait());
				}
			}
		}

		public static async Task<IEnumerable<RegistrationDescription>> GetRegistrations(DeployableServices service, string tag = "")
		{
			var client = new NotificationHubClient(AzureConfig.GetConnectionString(service, out var hubName), hubName);

			var result = await client.GetAllRegistrationsAsync(100);
			var listRegistrations = new List<RegistrationDescription>();
			listRegistrations.AddRange(result);

			// Paging goes on while the hub returns a continuation token, adding each page to the
			// list.
			while (result != null && result.ContinuationToken != null)
			{
				result = await client.GetAllRegistrationsAsync(result.ContinuationToken, 100);
				listRegistrations.AddRange(result);
			}

			// An empty tag keeps every registration. Any other tag is filtered on the client after
			// all pages are fetched, while GetRegistrationsForTag asks the hub for the tag.
			if (tag != "")
			{
				listRegistrations.RemoveAll(x => !x.Tags.Contains(tag));
			}

			return listRegistrations;
		}

		public static async Task<IEnumerable<RegistrationDescription>> GetRegistrationsForTag(DeployableServices service, string tag)
		{
			var client = new NotificationHubClient(AzureConfig.GetConnectionString(service, out var hubName), hubName);

			var result = await client.GetRegistrationsByTagAsync(tag, 100);
			var listRegistrations = new List<RegistrationDescription>();
			listRegistrations.AddRange(result);

			while (result != null && result.ContinuationToken != null)
			{
				result = await client.GetRegistrationsByTagAsync(tag, result.ContinuationToken, 100);
				listRegistrations.AddRange(result);
			}

			return listRegistrations;
		}

		/// <summary>
		/// Looks up registrations by channel, meaning the device's PNS handle, using the same
		/// paging.
		/// </summary>
		public static async Task<IEnumerable<RegistrationDescription>> GetRegistrationsForPNS(DeployableServices service, string pns)
		{
			var client = new NotificationHubClient(AzureConfig.GetConnectionString(service, out var hubName), hubName);

			var result = await client.GetRegistrationsByChannelAsync(pns, 100);
			var listRegistrations = new List<RegistrationDescription>();
			listRegistrations.AddRange(result);

			while (result != null && result.ContinuationToken != null)
			{
				result = await client.GetRegistrationsByChannelAsync(pns, result.ContinuationToken, 100);
				listRegistrations.AddRange(result);
			}

			return listRegistrations;
		}

		public static async Task DeleteRegistration(DeployableServices service, string registrationId)
		{
			var client = new NotificationHubClient(AzureConfig.GetConnectionString(service, out var hubName), hubName);

			await client.DeleteRegistrationAsync(registrationId);
		}

		public static async Task UpdateRegistration(DeployableServices service, RegistrationDescription registration)
		{
			var client = new NotificationHubClient(AzureConfig.GetConnectionString(service, out var hubName), hubName);

			await client.UpdateRegistrationAsync(registration);
		}
	}
}
