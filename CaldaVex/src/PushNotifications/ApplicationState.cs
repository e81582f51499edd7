/*
 * Tells whether the app is running in the foreground or the background.
 */
namespace CaldaVex.PushNotifications
{
	public enum ApplicationState
	{
		Foreground,
		Background
	}
}
