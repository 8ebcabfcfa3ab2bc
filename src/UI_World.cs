/*
 * Shows the world map. Open runs three steps in a chain: it fetches the world list and keeps the
 * first world, fetches that world's areas, then loads the background, the frame and two textures
 * for every area whose status is neither None nor Closed. A failure at any step opens a Yes/No
 * dialog, where Yes retries the same step and No switches to the Fatal scene. SetupView then
 * builds one icon per area, centres the scrolling panel on the last visited area and places the
 * ship there. When some New areas are not yet marked as spawned in the save data, those icons are
 * hidden and shown one at a time through chained iTween callbacks, then marked as spawned. Loaded
 * assets are kept by path in m_Assets and unloaded on destroy.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Linq;
using Network = App.Network;

/// <summary>
/// ワールド
/// </summary>
public class UI_World : UIController {

	/// <summary>
	/// These paths are the keys for loading in RequestImages and for lookups in m_Assets, so both
	/// places must use the same strings.
	/// </summary>
	private const string PATH_IMAGE_WORLD_BG = "World/bg_world.png";
	private const string PATH_IMAGE_WORLD_FRAME = "World/frame_world.png";
	private const string PATH_PREFAB_WORLD_AREA = "UI/Prefabs/UI_WorldArea";
	private const string PATH_PREFAB_WORLD_AREA_UNKNOWN = "UI/Prefabs/UI_WorldAreaUnknown";

#region SerializeField

	#region Inspector
	/// <summary>
	/// Parent of all area icons. Its local position is kept as the negative of its clipOffset, so
	/// the clipped view follows the panel as it moves.
	/// </summary>
	[SerializeField] private UIPanel	m_WorldAreaList;

	[SerializeField] private UIButton	m_ButtonBack;

	/// <summary>
	/// Enabled only while the spawn sequence plays, to block input while the back button is hidden.
	/// </summary>
	[SerializeField] private Collider	m_FrontalCollider;
	
	[SerializeField] private UITexture	m_TextureFrame;
	
	[SerializeField] private UITexture	m_TextureBG;

	[SerializeField] private GameObject	m_ObjectShip;

	[SerializeField] private UISprite	m_SpriteShip;

	[SerializeField] private UI_WorldReward	m_AreaReward;
				
	/// <summary>
	/// Only set while the area-2 talk is open; null at all other times.
	/// </summary>
	private UI_SimpleTalk	m_SimpleTalk;
	#endregion
#endregion

#region NonSerializeField
	// ワールドアイテムリスト
	private List<UI_WorldArea> m_WorldAreas = new List<UI_WorldArea>();
	/// <summary>
	/// Placeholder icons for Closed and UpdateRequired areas. They hold no loaded textures, so they
	/// are destroyed without CleanUpAssets.
	/// </summary>
	private List<UI_WorldAreaUnknown>	m_WorldAreaUnknowns = new List<UI_WorldAreaUnknown>();

	/// <summary>
	/// CheckAreaSpawn fills this when it returns true; OnEventNext walks through it by index.
	/// </summary>
	private List<AreaModel.Param> m_SpawnAreas = new List<AreaModel.Param>();
	/// <summary>
	/// Replaced as a whole by the loader's results and keyed by asset path.
	/// </summary>
	private Dictionary<string, AssetModel> m_Assets = new Dictionary<string, AssetModel>();
#endregion

#region TestMenber
	/// <summary>
	/// Timing for the spawn sequence. The camera pan and the ship move use the camera delay and
	/// time, and the icon pop uses the icon delay and time. m_TestOffset is subtracted from the
	/// icon position before the camera target is worked out.
	/// </summary>
	public float m_TestCameraDelay = 0.5f;
	public float m_TestCameraTime = 1.5f;
	public float m_TestIconDelay = 1.5f;
	public float m_TestIconTime = 0.5f;
	public Vector3 m_TestOffset = Vector3.zero;
#endregion

#region Functions
	void OnDestroy()
	{
		CleanUpAssets();
		
		Util.GCCollect();
	}

	/// <summary>
	/// アセットクリーン
	/// </summary>
	private void CleanUpAssets()
	{
		// Textures are detached from the widgets before the loader unloads the assets behind them.
		m_TextureBG.mainTexture = null;
		m_TextureFrame.mainTexture = null;
		
		foreach (UI_WorldArea item in m_WorldAreas) {
			item.CleanUpAssets();
			
			Destroy(item.gameObject);
		}
		
		m_WorldAreas.Clear();
		
		m_AreaReward.CleanUpAssets();
		
		foreach (UI_WorldAreaUnknown item in m_WorldAreaUnknowns) {
			Destroy(item.gameObject);
		}
		m_WorldAreaUnknowns.Clear();
		
		// When the ResourceManager is not valid, nothing is unloaded and m_Assets keeps its
		// entries.
		if (Singleton<ResourceManager>.IsValid())
		{
			// Only the key is used; the index from Select is ignored.
			foreach (var e in m_Assets.Select((v, i) => new {v, i}))
			{
				Singleton<ResourceManager>.I.Unload(e.v.Key, this);
			}
			m_Assets.Clear();
		}
	}

	/// <summary>
	/// オープン
	/// </summary>
	/// <param name="onComplete">オープン完了時に呼ばれるコールバック</param>
	public override void Open(System.Action<bool> onComplete)
	{
		Util.GCCollect();

		// Each stage starts only after the one before it succeeds. onComplete is called only on
		// success, so it only ever receives true.
		RequestWorldList( (w)=>{
			RequestAreaList( (a)=>{
				RequestImages(a.result.areas, ()=>{
					SetupView();
					if(onComplete != null) onComplete(true);
				});
			});
		});
	}
	
	private void RequestWorldList(System.Action<WorldListModel> onComplete)
	{
		// On error the callback returns without calling onComplete; a Yes retries with the same
		// onComplete.
		Singleton<NetworkManager>.I.Request<WorldListModel>(WorldListModel.URL, (ret)=>{
			if(ret.Error != Network.Error.None){
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel)=>{
					if(sel == Dialog.Result.Yes){
						RequestWorldList(onComplete);
					} else {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			// Only the first world is used. RequestAreaList reads its worldId, so this must run
			// first.
			Singleton<GlobalDataManager>.I.m_CurrentWorld = ret.result.worlds[0];
			onComplete(ret);
		}, string.Empty);
	}

	private void RequestAreaList(System.Action<WorldModel> onComplete)
	{
		AreaListSendParam param = new AreaListSendParam();
		param.wid = Singleton<GlobalDataManager>.I.m_CurrentWorld.worldId;
		Singleton<NetworkManager>.I.Request<AreaListSendParam, WorldModel>(WorldModel.URL, param, (ret)=>{
			if (ret.Error != Network.Error.None) {
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel)=>{
					if(sel == Dialog.Result.Yes){
						RequestAreaList(onComplete);
					} else {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			// Writes the area list onto the shared current world, which SetupView and
			// CheckAreaSpawn read later.
			Singleton<GlobalDataManager>.I.m_CurrentWorld.areas = ret.result.areas;
			onComplete(ret);
		}, string.Empty);
	}

	void RequestImages(List<AreaModel.Param> areas, System.Action onComplete)
	{
		var list = new List<string>();
		foreach (AreaModel.Param item in areas) {
			// Two textures are requested per remaining area, plus the background and frame. For
			// example, three areas with one Closed give 2×2+2 = 6 paths.
			if (item.AreaStatus == AreaModel.Param.Status.None
			||	item.AreaStatus == AreaModel.Param.Status.Closed) {
				continue;
			}
			
			var pathImageArea = WorldModel.GetImageAreaPath((item.areaId));
			var pathImageAreaName = WorldModel.GetImageAreaNamePath((item.areaId));
			list.Add(pathImageArea);
			list.Add(pathImageAreaName);
		}
		
		list.Add(UI_World.PATH_IMAGE_WORLD_BG);
		list.Add(UI_World.PATH_IMAGE_WORLD_FRAME);
		
		Singleton<ResourceManager>.I.LoadAsyncRequest(list, this,
			(assets)=>{
				if (assets.Error != Network.Error.None) {
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, (sel)=>{
						if(sel == Dialog.Result.Yes){
							RequestImages(areas, onComplete);
						} else {
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					return;
				}

				// SetupView reads textures from here, so onComplete must run after this
				// assignment.
				m_Assets = assets.results;

				onComplete();
			}, true, false, true);
	}
	
	/// <summary>
	/// とりあえず表示
	/// </summary>
	void SetupView()
	{
		// テクスチャのセット
		m_TextureBG.mainTexture = m_Assets[PATH_IMAGE_WORLD_BG].asset as Texture;
		m_TextureFrame.mainTexture = m_Assets[PATH_IMAGE_WORLD_FRAME].asset as Texture;

		// Icons left from an earlier setup are destroyed so the map is rebuilt from scratch.
		foreach (UI_WorldArea item in m_WorldAreas) {
			item.CleanUpAssets();
			
			Destroy(item.gameObject);
		}
		
		m_WorldAreas.Clear();

		foreach (UI_WorldAreaUnknown item in m_WorldAreaUnknowns) {
			Destroy(item.gameObject);
		}
		m_WorldAreaUnknowns.Clear();

		foreach (AreaModel.Param area in Singleton<GlobalDataManager>.I.m_CurrentWorld.areas) {
			if (area.AreaStatus == AreaModel.Param.Status.None) {
				continue;
			}
			
			// Closed and UpdateRequired areas get a placeholder. A click on a Closed one shows an
			// OK message; a click on an UpdateRequired one offers to open the store listing.
			if (area.AreaStatus == AreaModel.Param.Status.Closed
			||	area.AreaStatus == AreaModel.Param.Status.UpdateRequired) {
				GameObject objectWorldAreaUnknown = Instantiate(Resources.Load(PATH_PREFAB_WORLD_AREA_UNKNOWN)) as GameObject;
				objectWorldAreaUnknown.transform.parent = m_WorldAreaList.transform;
				objectWorldAreaUnknown.transform.localScale = Vector3.one;
				// Area positions are scaled by 3 into panel space, so a Pos of (100,50) gives
				// (300,150).
				objectWorldAreaUnknown.transform.localPosition = area.Pos * 3.0f;
				
				UI_WorldAreaUnknown unknown = objectWorldAreaUnknown.GetComponent<UI_WorldAreaUnknown>();
				System.Action<UI_WorldAreaUnknown> callback = null;
				if (area.AreaStatus == AreaModel.Param.Status.Closed) {
					callback = OnClickAreaUnknown;
				}
				if (area.AreaStatus == AreaModel.Param.Status.UpdateRequired) {
					callback = OnClickAreaUpdateRequired;
				}
				unknown.OpenImmediate(callback);
				
				m_WorldAreaUnknowns.Add(unknown);
				continue;
			}
			
			var pathImageArea = WorldModel.GetImageAreaPath((area.areaId));
			var pathImageAreaName = WorldModel.GetImageAreaNamePath((area.areaId));
			// These lookups rely on RequestImages having loaded both textures for each area that
			// reaches this point.
			var texIcon = m_Assets[pathImageArea].asset as Texture;
			var texAreaName = m_Assets[pathImageAreaName].asset as Texture;

			GameObject objectWorldArea = Instantiate(Resources.Load(PATH_PREFAB_WORLD_AREA)) as GameObject;
			objectWorldArea.transform.parent = m_WorldAreaList.transform;
			objectWorldArea.transform.localScale = Vector3.one;
			objectWorldArea.transform.localPosition = area.Pos * 3.0f;
			
			UI_WorldArea item = objectWorldArea.GetComponent<UI_WorldArea>();
			item.OpenImmediate(area, texIcon, texAreaName, OnClickArea, OnClickReward);
			
			m_WorldAreas.Add(item);
		}

		// 最終到達地点を表示
		var pos = Vector3.zero;
		var posShip = Vector3.zero;
		// Placeholders are not in m_WorldAreas. If the last area is missing or is a placeholder,
		// both positions stay at zero.
		UI_WorldArea lastArea = m_WorldAreas.Where(a => a.m_Area.areaId == Singleton<GlobalDataManager>.I.m_CommonSaveData.lastAreaId).FirstOrDefault();
		if (lastArea != null) {
			posShip = pos = lastArea.transform.localPosition;
			// Only the camera position is clamped, not the ship. An area at (900,600) puts the
			// camera at (674,484) but the ship at (900,600).
			pos.x = Mathf.Clamp(pos.x, -674, 674);
			pos.y = Mathf.Clamp(pos.y, -504, 484);
		}
		m_WorldAreaList.transform.localPosition = -pos;
		m_WorldAreaList.clipOffset = pos;
		
		// 船を表示
		if (Singleton<GlobalDataManager>.I.m_CurrentWorld.areas.Count > 1) {
			// The ship is moved only when the world has more than one area; otherwise it keeps its
			// current position.
			m_ObjectShip.transform.localPosition = posShip;
		}
		
		Singleton<OutGameManager>.I.Menu.CloseTopMenu();
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
		Singleton<SoundManager>.I.Play(SoundManager.BGM.Area, true, null);
		
		// エリア出現チェック
		if (CheckAreaSpawn()) {
			OnAreaSpawnStart();
		} else {
			Vector3[] path = new Vector3[] {
				new Vector3(0, 10),
				Vector3.zero
			};
			// The idle bobbing runs only when there is no spawn sequence. It loops from (0,10) to
			// zero every 2 seconds in the sprite's local space.
			iTween.MoveTo(m_SpriteShip.gameObject, iTween.Hash(
				"path", path,
				"islocal", true,
				"time", 2.0f,
				"easetype", iTween.EaseType.linear,
				"looptype", iTween.LoopType.loop
			));
		}
	}
	
	/// <summary>
	/// ボタンクリック
	/// </summary>
	void OnClickArea(UI_WorldArea item)
	{
		// The chosen area is stored globally before the scene change, presumably so the Area scene
		// can read it.
		Singleton<GlobalDataManager>.I.m_CurrentArea = item.m_Area;
		
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area, true);
	}
	
	/// <summary>
	/// 未初回アクセスエリアボタンクリック
	/// </summary>
	void OnClickAreaUnknown(UI_WorldAreaUnknown item)
	{
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_UNKNOWN_AREA), (sel)=>{});
	}
	
	/// <summary>
	/// 未開放エリアボタンクリック
	/// </summary>
	void OnClickAreaUpdateRequired(UI_WorldAreaUnknown item)
	{
		// Yes calls Native.launchMyselfMarket; No only closes the dialog.
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_UPDATE_REQUIRED_AREA), (sel)=>{
			if(sel == Dialog.Result.Yes){
				Native.launchMyselfMarket();
			}
		});
	}


	void OnClickReward(UI_WorldArea item)
	{
		m_AreaReward.Open(item.m_Area);
	}

	private bool CheckAreaSpawn()
	{
		// Returns true only when at least one New area has no spawn flag. m_SpawnAreas is
		// overwritten only in that case.
		var list = Singleton<GlobalDataManager>.I.m_CurrentWorld.areas.Where(a => a.AreaStatus == AreaModel.Param.Status.New);
		if (list.Count() <= 0) {
			return false;
		}
		
		var areas = list.ToList();
		var spawns = areas.Where(a => !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsAreaSpawn(a.areaId));
		if (spawns.Count() <= 0) {
			return false;
		}
		
		m_SpawnAreas = spawns.ToList();
		return true;
	}

	private void OnAreaSpawnStart()
	{
		if (m_SpawnAreas.Count <= 0) {
			return;
		}
		
		// UI非表示
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
		m_FrontalCollider.gameObject.SetActive(true);
		m_ButtonBack.gameObject.SetActive(false);

		// Each spawning icon is hidden until its turn in OnEventNext.
		foreach (AreaModel.Param param in m_SpawnAreas) {
			foreach (UI_WorldArea item in  m_WorldAreas) {
				if (item.m_Area.areaId == param.areaId) {
					item.gameObject.SetActive(false);
				}
			}
		}
		
		// 順番に表示開始
		OnEventNext(0);
	}

	private void OnEventNext(int no)
	{
		// Steps through the list by recursion. Each icon's scale-complete callback calls the next
		// index, and after the last index the sequence ends. If a spawn area has no matching icon,
		// the whole sequence ends at once.
		if (no < m_SpawnAreas.Count) {
			var spawn = m_SpawnAreas[no];
			var items = m_WorldAreas.Where(a => a.m_Area.areaId == spawn.areaId);
			var item = items.FirstOrDefault();
			if (item == null) {
				OnAreaSpawnEnd();
				return;
			}
			
			// カメラ、アイコン移動
			System.Action onUpdate = delegate {
				// Runs on each tween update to keep clipOffset opposite the panel's position.
				m_WorldAreaList.clipOffset = -m_WorldAreaList.transform.localPosition;
			};
			// The panel moves to the negative of the icon position. With an icon at (300,150) and
			// zero offset, the panel goes to (-300,-150).
			var posCamera = (item.transform.localPosition - m_TestOffset) * -1.0f;
			iTween.MoveTo(m_WorldAreaList.gameObject, iTween.Hash(
				"position", posCamera,
				"islocal", true,
				"time", m_TestCameraTime,
				"delay", m_TestCameraDelay,
				"onupdate", onUpdate,
				"oncomplete", onUpdate
			));
			iTween.MoveTo(m_ObjectShip.gameObject, iTween.Hash(
				"position", item.transform.localPosition,
				"islocal", true,
				"time", m_TestCameraTime,
				"delay", m_TestCameraDelay,
				"onupdate", onUpdate,
				"oncomplete", onUpdate
			));

			// ボタンスケール変更
			System.Action ScaleStart = delegate {
				Singleton<SoundManager>.I.Play(SoundManager.SE.result_star, false, 0f);
			};
			
			System.Action ScaleEnd = delegate {
				OnEventNext(no + 1);
			};

			item.gameObject.SetActive(true);

			// The icon grows from zero with easeOutBack, which overshoots slightly before settling
			// at one. The sound plays when the scale tween starts.
			item.transform.localScale = Vector3.zero;
			iTween.ScaleTo(item.gameObject, iTween.Hash(
				"scale", Vector3.one,
				"islocal", true,
				"time", m_TestIconTime,
				"delay", m_TestIconDelay,
				"easetype", iTween.EaseType.easeOutBack,
				"onstart", ScaleStart,
				"oncomplete", ScaleEnd
			));
			
			// After the sequence, the current area is left as the last area that spawned.
			Singleton<GlobalDataManager>.I.m_CurrentArea = item.m_Area;
			return;
		}
		
		OnAreaSpawnEnd();
	}

	private void OnAreaSpawnEnd()
	{
		// Every area in the list is marked, including any that were not shown, so the sequence
		// does not repeat on the next visit.
		foreach (AreaModel.Param param in m_SpawnAreas) {
			Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetAreaSpawn(param.areaId);
		}

		System.Action OnStartCamera = delegate {
			// UI表示
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
			m_FrontalCollider.gameObject.SetActive(false);
			m_ButtonBack.gameObject.SetActive(true);
		};
		// If area id 2 spawned, a two-page talk plays, and the UI comes back only after it closes.
		if (m_SpawnAreas.Find(a => a.areaId == 2) != null) {
			// 簡易会話
			m_SimpleTalk = CreateSimpleTalk(gameObject);
			UI_SimpleTalk.OpenInfo info = new UI_SimpleTalk.OpenInfo();
			UI_SimpleTalk.PageInfo page = new UI_SimpleTalk.PageInfo();
			page.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_HARDMODE1);
			page.SetCharacter(CardModel.Param.NPCIndex.Helena);
			info.m_PageInfos.Add(page);
			page = new UI_SimpleTalk.PageInfo();
			page.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_HARDMODE2);
			page.SetCharacter(CardModel.Param.NPCIndex.Helena);
			info.m_PageInfos.Add(page);
			m_SimpleTalk.Open(info, ()=>{
				DestroySimpleTalk();
				OnStartCamera();
			});
		} else {
			OnStartCamera();
		}
	}

	private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
	{
		// 削除
		DestroySimpleTalk();
		
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
		obj.transform.parent = parent.transform;
		obj.transform.localScale = Vector3.one;
		return obj.GetComponent<UI_SimpleTalk>();
	}

	private void DestroySimpleTalk()
	{
		if (m_SimpleTalk != null) {
			Destroy(m_SimpleTalk.gameObject);
			m_SimpleTalk = null;
		}
	}
#endregion

#region Callbacks
	public void OnButton(GameObject buttonObj)
	{
		// Buttons are dispatched by GameObject name; only the back button is handled.
		switch (buttonObj.name) {
		case "Button (btn_back)":
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_CONFIRM_BACK_TO_TITLE), (sel)=>{
				if(sel == Dialog.Result.Yes){
					// The skip value is cleared before moving to the Title scene.
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.titleSkipVersionName = string.Empty;
					Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Title, true);
				}
			});
			break;
		}
	}
#endregion
}
