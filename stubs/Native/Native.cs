// Stand-in for the game's native phone plugin: there is no store app or web view here, so
// opening the store page or a page in the web view only logs what would open.
using UnityEngine;

public static class Native
{
	public static void launchMyselfMarket()
	{
		Debug.Log("[Native] open the store page of this app");
	}

	public static void openWebView(string url)
	{
		Debug.Log("[Native] show the page " + url);
	}
}
