/// <summary>
/// Moves between the game's scenes.
/// </summary>
public static class SceneManager
{
	public static void ChangeOutGame(OutGameManager.Scene scene)
	{
		Singleton<OutGameManager>.I.ChangeScene(scene, false);
	}
}
