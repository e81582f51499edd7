/*
 * Attribute holding per-service app metadata: name, iOS project path, store identifiers and
 * release build profile.
 */
using System;

namespace ToolsetCore.Interfaces
{
	public class DeployableServicesAttribute : Attribute
	{
		public string AppName { get; set; }
		public string ReleaseBuildConfigProfile { get; set; } = "AppleBelriTorProduciton";
		public string ProjectPathiOS { get; set; }
		public string AppleAppId { get; set; } = "";
		public string AndroidBundleId { get; set; } = "";
	}
}
