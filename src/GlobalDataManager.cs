/// <summary>
/// What the out-game screens share: the player, the world and area chosen and the save data.
/// </summary>
public class GlobalDataManager : Singleton<GlobalDataManager>
{
	/// <summary>
	/// The agreements' notice pages, on the game server.
	/// </summary>
	public static string NotificationUrl_Agreement_Crystal { get { return NotificationUrl("notice/agreement/crystal"); } }
	public static string NotificationUrl_Agreement_Syotori { get { return NotificationUrl("notice/agreement/syotori"); } }
	public static string NotificationUrl_Agreement_Kessai { get { return NotificationUrl("notice/agreement/kessai"); } }

	private static string NotificationUrl(string page)
	{
		return Singleton<NetworkManager>.I.BaseUrl + page;
	}

	public PlayerModel m_Player = new PlayerModel();
	public System.Collections.Generic.Dictionary<int, BuildingModel.Param> buildingMaster = new System.Collections.Generic.Dictionary<int, BuildingModel.Param>();
	public WorldModel.Param m_CurrentWorld;
	public AreaModel.Param m_CurrentArea;
	public CommonSaveData m_CommonSaveData;

	protected override void Awake()
	{
		base.Awake();
		m_CommonSaveData = CommonSaveData.Load();
	}
}
