/*
 * Maps a deployable service to the connection string and hub name of its notification hub, which
 * callers pass to a NotificationHubClient.
 */
using System;
using ToolsetCore.Interfaces;

namespace ToolsetCore.Azure
{
	public class AzureConfig
	{
		public static string GetConnectionString(DeployableServices service, out string hubName)
		{
			hubName = null;

			switch (service)
			{
				case DeployableServices.BelriTor:
					{
						hubName = "TelviBex-CaldaVex-Live";
						return "Endpoint=sb://TelviBex-CaldaVex-Hub.servicebus.example/;SharedAccessKeyName=DefaultFullSharedAccessSignature;SharedAccessKey=<live-shared-access-key>";
					}
				case DeployableServices.BelriTorDebug:
					{
						hubName = "TelviBex-CaldaVex-Debug";
						return "Endpoint=sb://telvibex-caldavex-hub.servicebus.example/;SharedAccessKeyName=DefaultFullSharedAccessSignature;SharedAccessKey=<debug-shared-access-key>";
					}
				// Any other service has no hub, so callers get an exception instead of a null
				// connection string.
				default:
					throw new ApplicationException("Invalid service");
			}
		}
	}
}
