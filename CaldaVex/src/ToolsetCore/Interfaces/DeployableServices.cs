/*
 * Lists deployable app targets. The attribute on BelriTor carries its project path, app
 * identifiers and app name, while BelriTorDebug has no attribute.
 */
using Newtonsoft.Json;
using System.Net.Http;

namespace ToolsetCore.Interfaces
{
    public enum DeployableServices
    {
       [DeployableServices(ProjectPathiOS  = "C:\\Published\\CaldaVex\\CaldaVex\\CaldaVex.sln", 
           AppleAppId = "YOUR_APPLE_APP_ID", 
           AndroidBundleId = "com.telvibex.caldavex.belritor",
                AppName = "BelriTor")]
        BelriTor,
        BelriTorDebug,
    }

}
