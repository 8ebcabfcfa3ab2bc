/// <summary>
/// Shows the game's notices, each a web page, in the notice view.
/// </summary>
public class NotificationManager : Singleton<NotificationManager>
{
	public void Open(string url)
	{
		Native.openWebView(url);
	}
}
