/*
 * Holds notification hub settings, storage key names and two JSON body templates. The templates'
 * $(name) placeholders use the names in AlertTitleTemplateKey, AlertMessageTemplateKey and
 * PushJsonTemplateKey. They are static fields rather than const, and the templates are built by
 * concatenation in static initializers, which run in declaration order. The key names must stay
 * above the templates, or they would be concatenated as empty text.
 */
namespace CaldaVex.PushNotifications
{
    public class PushNotificationConstants
    {
        /// <summary>
        /// Not read by PushHubKeys, which reads stored app properties instead.
        /// </summary>
        public static string HubConnectionString = "Endpoint=sb://notification-hub.example/;SharedAccessKeyName=DefaultFullSharedAccessSignature;SharedAccessKey=<HUB_ACCESS_KEY>";
        public static string HubName = "Store-CaldaVex-Live";
        public static string HubKey = "<HUB_KEY>";
        public static string HubUrl = "sb://notification-hub.example/";

        public static string NOTIFICATION_VERSION_KEY = "NOTIFICATION_VERSION_KEY";
        public static string NOTIFICATION_JSON_KEY = "NOTIFICATION_JSON_KEY";

        /// <summary>
        /// The name of the data field that carries the pushJson value in both templates.
        /// </summary>
        public static string PushJsonTemplateKey = "pushJson";

        public static string AlertTitleTemplateKey = "alertTitle";
        public static string AlertMessageTemplateKey = "alertMessage";
        public static string AlertContentAvailable = "content-available";
        public static string AlertNotificationPushTemplateName = "AlertNotifiactionPushTemplate";
        /// <summary>
        /// Title and message appear in the notification block, in aps.alert, and again as data
        /// fields next to pushJson; with alertTitle set to "Sale", every $(alertTitle) takes that
        /// value.
        /// </summary>
        public static string AlertNotificationPushTemplate = @"{
			""notification"":{
				""title"":""$(" + AlertTitleTemplateKey + @")"",
				""body"":""$(" + AlertMessageTemplateKey + @")""
			},
			""aps"":{
				""alert"": { ""title"": ""$(" + AlertTitleTemplateKey + @")"", ""body"": ""$(" + AlertMessageTemplateKey + @")"" }
			},
			""data"":{
				""" + AlertTitleTemplateKey + @""":""$(" + AlertTitleTemplateKey + @")"",
				""" + AlertMessageTemplateKey + @""":""$(" + AlertMessageTemplateKey + @")"",
				""" + PushJsonTemplateKey + @""":""$(" + PushJsonTemplateKey + @")""
			}
		}";

        public static string BackgroundNotificationPushTemplateName = "BackgroundNotifiactionPushTemplate";
        /// <summary>
        /// Same as the alert template, except that aps carries only content-available set to "1"
        /// and no alert, which is the Apple push format's marker for a background update.
        /// </summary>
        public static string BackgroundNotificationPushTemplate = @"{
			""notification"":{
				""title"":""$(" + AlertTitleTemplateKey + @")"",
				""body"":""$(" + AlertMessageTemplateKey + @")""
			},
			""aps"":{
				""content-available"": ""1"" 
			},
			""data"":{
				""" + AlertTitleTemplateKey + @""":""$(" + AlertTitleTemplateKey + @")"",
				""" + AlertMessageTemplateKey + @""":""$(" + AlertMessageTemplateKey + @")"",
				""" + PushJsonTemplateKey + @""":""$(" + PushJsonTemplateKey + @")""
			}
		}";
    }
}
