using UnityEngine;

/// <summary>
/// The first scene's object: creates the game's managers, then opens the world map.
/// </summary>
public class Bootstrap : MonoBehaviour
{
	/// <summary>
	/// The game server's address, ending with "/".
	/// </summary>
	public string m_ServerUrl;

	void Awake()
	{
		var managers = new GameObject("Managers");
		managers.AddComponent<MessageManager>();
		managers.AddComponent<SoundManager>();
		managers.AddComponent<EffectManager>();
		managers.AddComponent<NetworkManager>().BaseUrl = m_ServerUrl;
		managers.AddComponent<ResourceManager>();
		managers.AddComponent<GlobalDataManager>();
		managers.AddComponent<UIManager>();
		managers.AddComponent<OutGameManager>();
		managers.AddComponent<NotificationManager>();
		managers.AddComponent<CharacterManager>();
	}

	void Start()
	{
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.World, false);
	}
}
