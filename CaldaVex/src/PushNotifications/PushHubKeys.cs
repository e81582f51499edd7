/*
 * In release builds, an empty stored value is returned as it is, so callers have to handle an
 * empty URL, key or name.
 */
namespace CaldaVex.PushNotifications
{
    /// <summary>
    /// Push hub settings read from stored app properties, with fixed test values used only in debug
    /// builds when nothing is stored.
    /// </summary>
    public class PushHubKeys
    {
        public static string PushHubUrl{
            get{ 
            string setting = Base.PersistentProperties.PushHubUrl;
            // string.IsNullOrEmpty treats null and "" alike; a setting made only of whitespace
            // counts as set and is returned.
            if(string.IsNullOrEmpty(setting) && Base.BuildInfo.IsDebug()){
                    return "https://test-push-namespace.example:443/";
                }
                return setting;
            }            
        }
        public static string PushHubKey{
            get{
                string setting = Base.PersistentProperties.PushHubKey;
                if(string.IsNullOrEmpty(setting) && Base.BuildInfo.IsDebug()){
                    return "<TEST_PUSH_HUB_KEY>";
                }
                return setting;
            }
        }
        public static string PushHubName{
            get{
                string setting = Base.PersistentProperties.PushHubName;
                if(string.IsNullOrEmpty(setting) && Base.BuildInfo.IsDebug()){
                    return "TestPush";
                }
                return setting;
            }            
        }
    }
}
