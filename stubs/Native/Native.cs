// Stand-in for the game's native phone plugin: there is no store app here, so opening the
// store page only logs what would open.
using UnityEngine;

public static class Native
{
	public static void launchMyselfMarket()
	{
		Debug.Log("[Native] open the store page of this app");
	}
}
