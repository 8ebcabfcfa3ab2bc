/// <summary>
/// What the out-game screens share: the world and area chosen and the save data.
/// </summary>
public class GlobalDataManager : Singleton<GlobalDataManager>
{
	public WorldModel.Param m_CurrentWorld;
	public AreaModel.Param m_CurrentArea;
	public CommonSaveData m_CommonSaveData;

	protected override void Awake()
	{
		base.Awake();
		m_CommonSaveData = CommonSaveData.Load();
	}
}
